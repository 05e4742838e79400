/*
 * Holds one series or tournament definition (name, numeric mode, pool count, game count, team
 * names, location and two flags) and moves it to and from a text stream one field per line. Read
 * and Save use the same field order, so a record written by Save reads back through Read. Read
 * stops exactly after the record's last line, which lets several records sit back to back in one
 * file.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace Cricket.Main.GameObject
{
	public class SeriesDescription
	{
		#region Defaults
		private string name;
		private int mode;
		private int pools;
		private int games;
		private List< string > teams;
		private string location;
		private bool lockable;
		private bool isSeries;
		#endregion
		#region Constructor and Destructor
		public SeriesDescription() : base()
		{
			teams = new List< string >();
		}
		#endregion
		#region Accessors
		public bool IsSeries
		{
			get
			{
				return isSeries;
			}
			set
			{
				isSeries = value;
			}
		}
		public List< string > Teams
		{
			get
			{
				return teams;
			}
			set
			{
				teams = value;
			}
		}
		public int Games
		{
			get
			{
				return games;
			}
			set
			{
				games = value;
			}
		}
		public int Pools
		{
			get
			{
				return pools;
			}
			set
			{
				pools = value;
			}
		}
		public int Mode
		{
			get
			{
				return mode;
			}
			set
			{
				mode = value;
			}
		}
		public bool Lockable
		{
			get
			{
				return lockable;
			}
			set
			{
				lockable = value;
			}
		}
		public string Location
		{
			get
			{
				return location;
			}
			set
			{
				location = value;
			}
		}
		public string Name
		{
			get
			{
				return name;
			}
			set
			{
				name = value;
			}
		}
		#endregion
		/// <summary>
		/// Read the specified dat.
		/// </summary>
		/// <param name='dat'>
		/// Dat.
		/// </param>
		public void Read( StreamReader dat )
		{
			name = dat.ReadLine();
			// Numeric lines go through int.Parse, so a blank or non-numeric line throws and stops
			// the read partway through.
			mode = int.Parse( dat.ReadLine() );
			pools = int.Parse( dat.ReadLine() );
			games = int.Parse( dat.ReadLine() );
			// The team count comes before the names; a count line of "3" means the next three
			// lines are team names.
			int t = int.Parse( dat.ReadLine() );
			teams = new List< string >();
			
			for( int i = 0; i < t; i++ )
			{
				teams.Add( dat.ReadLine() );
			}
			
			location = dat.ReadLine();
			// A flag is true only when its line is exactly "1". At end of stream ReadLine gives
			// null and this call throws.
			lockable = dat.ReadLine().CompareTo( "1" ) == 0;
			isSeries = dat.ReadLine().CompareTo( "1" ) == 0;
		}
		/// <summary>
		/// Save the specified dat.
		/// </summary>
		/// <param name='dat'>
		/// Dat.
		/// </param>
		public void Save( StreamWriter dat )
		{
			dat.WriteLine( name );
			dat.WriteLine( mode );
			dat.WriteLine( pools );
			dat.WriteLine( games );
			// The count is written first so that Read knows how many name lines follow.
			dat.WriteLine( teams.Count );
			
			for( int i = 0; i < teams.Count; i++ )
			{
				dat.WriteLine( teams[ i ] );
			}
			
			dat.WriteLine( location );
			// Booleans are written as 1 or 0 to match the "1" test in Read.
			dat.WriteLine( lockable? 1 : 0 );
			dat.WriteLine( isSeries? 1 : 0 );
		}
	}
}
