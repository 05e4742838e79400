/*
 * Keeps every SeriesDescription in a dictionary keyed by name, behind one lazily created shared
 * instance. Load replaces the contents from a file made of a count line followed by that many
 * records, and Save writes the same layout. Series and Tournaments split the entries on the
 * IsSeries flag and build a new list on every access.
 */
using System;
using System.Collections.Generic;
using System.IO;

using GameEngine.Database;

namespace Cricket.Main.GameObject
{
	public class SeriesDescriptionManager
	{
		#region Singleton
		private static SeriesDescriptionManager manager;

		/// <summary>
		/// The shared instance is created on first access and reused afterwards.
		/// </summary>
		public static SeriesDescriptionManager Instance
		{
			get
			{
				if( manager == null )
				{
					manager = new SeriesDescriptionManager();
				}

				return manager;
			}
		}
		#endregion

		#region Declarations
		protected Dictionary< string, SeriesDescription > list;
		#endregion

		#region Constructor and destructor
		public SeriesDescriptionManager()
		{
			list = new Dictionary< string, SeriesDescription >();
		}
		#endregion

		#region Accessors
		public List< SeriesDescription > Series
		{
			get
			{
				List< SeriesDescription > l = new List< SeriesDescription >();
				
				foreach( string s in list.Keys )
				{
					if( list[ s ].IsSeries )
					{
						l.Add( list[ s ] );
					}
				}
				
				return l;
			}
		}
		/// <summary>
		/// A fresh list is built on each get, so a caller that reads it in a loop rebuilds it on
		/// every pass.
		/// </summary>
		public List< SeriesDescription > Tournaments
		{
			get
			{
				List< SeriesDescription > l = new List< SeriesDescription >();
				
				foreach( string s in list.Keys )
				{
					if( !list[ s ].IsSeries )
					{
						l.Add( list[ s ] );
					}
				}
				
				return l;
			}
		}
		public Dictionary< string, SeriesDescription > List
		{
			get
			{
				return list;
			}
			set
			{
				list = value;
			}
		}
		#endregion

		#region Accessors
		public void Load( string filename )
		{
			StreamReader dat = new StreamReader( filename );
			// Clearing first makes Load a full replacement rather than a merge.
			list.Clear();
			
			int t = int.Parse( dat.ReadLine() );
		
			for( int i = 0; i < t; i++ )
			{
				SeriesDescription description = new SeriesDescription();
				description.Read( dat );
				
				// Names are keys, and Dictionary.Add throws on a duplicate name, leaving the
				// dictionary with only the records read before it.
				list.Add( description.Name, description );
			}
			
			dat.Close();
		}

		public void Save( string filename )
		{
			StreamWriter dat = new StreamWriter( filename );
		
			// The record count goes first, matching the count line that Load reads before its
			// loop.
			dat.WriteLine( list.Keys.Count );
			
			foreach( string s in list.Keys )
			{
				list[ s ].Save( dat );
			}
		
			dat.Close();
		}
		#endregion
	}
}
