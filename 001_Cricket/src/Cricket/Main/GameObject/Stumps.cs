/*
 * Models a wicket of three stumps and two bails that stand still until struck, then tip, slide and
 * fall. The constructor builds a stump mesh and a bail mesh and caches them under shared names.
 * Setting Animation to "broken" in 3D mode reads the ball's position and velocity and fills
 * per-stump and per-bail velocity lists. Render and RenderShadow each advance the shared offset
 * and rotation lists by those velocities and draw every piece. Render also stores each stump's
 * transform in matrix, which GetBoundingBox reads. AddReplay and the SetReplay overloads record
 * and restore deep copies of all of this motion state.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

using global::Cricket.Utility;
using global::Cricket.Utility.Maths;

using Resources.Models;
using Resources.Textures;

using global::Utility.Graphics;

namespace Cricket.Main.GameObject
{
	/// <summary>
	/// Wicket object: three stumps and two bails
	/// </summary>
	public class Stumps : GameObject
	{
		/// <summary>
		/// Stump height in model units: the constructor scales the stump mesh's Z by it, bails
		/// start at ar.Z + h, and Height returns it.
		/// </summary>
		protected int h = 10;
		/// <summary>
		/// Spacing between stumps along X (stump i sits at ar.X + border * i); the Animation setter
		/// also uses it as the half-width of each stump's hit band.
		/// </summary>
		protected float border = 2.75f;
		/// <summary>
		/// Sliding velocity computed at impact and shared by all stumps; Render copies it into
		/// velocity[i] once a stump has tipped past 45 degrees.
		/// </summary>
		public Vector3D cv = new Vector3D();

		/// <summary>
		/// Reused by every GetBoundingBox call, so a caller holding the returned array sees it
		/// overwritten by the next call.
		/// </summary>
		public Vector3D[] bounds = new Vector3D[2];
		/// <summary>
		/// One 16-float transform per stump, written by Render; it stays empty until the first 3D
		/// Render, and GetBoundingBox skips stumps without an entry.
		/// </summary>
		public List<float[]> matrix = new List<float[]>();
		/// <summary>
		/// Per-stump sign of the tipping spin, captured the first time the wicket's box dips below
		/// Z = 0; 0 means not yet captured.
		/// </summary>
		private float[] dir = new float[3] {0, 0, 0};

		public enum StumpState
		{
			Default = 0,
			Hit
		}

		protected StumpState state;
		/// <summary>
		/// Per-stump lists indexed 0 to 2; null means at rest, and Render then rebuilds offset and
		/// rotation from ar.
		/// </summary>
		public List<Vector3D> offset, rotation, rvelocity, velocity;
		/// <summary>
		/// Per-bail lists indexed 0 to 1; the Animation setter pads bvelocity and brvelocity to
		/// three entries, but only the first two are read.
		/// </summary>
		public List<Vector3D> brotation, boffset;
		public List<Vector3D> bvelocity, brvelocity;

		public enum PlayerRole
		{
			Fielder = 0, Keeper, Batsman, Bowler
		}

		/// <summary>
		/// Restores the snapshot at the whole part of a fractional replay position, falling back to
		/// the nearest earlier recorded entry.
		/// </summary>
		public void SetReplay(float idx)
		{
			// The cast truncates toward zero, so 4.7 selects entry 4.
			int idx1 = (int)idx;
			int idx2 = (idx1 < replay.Count - 1) ? idx1 + 1 : idx1;

			// Null entries mark frames identical to the previous one, so this walks back to the
			// last real snapshot; it stops at 0 because AddReplay never stores null as the first
			// entry.
			while (idx1 > 0)
			{
				if (replay[idx1] != null)
					break;
				idx1--;
			}

			while (idx2 > idx1 && replay[idx2] == null)
				idx2--;

			// Every list is copied element by element, because Render changes elements in place
			// (for example bvelocity[i].Z *= -0.5f) and would otherwise corrupt the stored
			// snapshot; a null list restores null, so Render rebuilds defaults.
			this.previousPosition = replay[idx1].PreviousPosition != null ? replay[idx1].PreviousPosition.Copy() : null;
			this.ar = replay[idx1].Position.Copy();
			this.animation = replay[idx1].Animation;
			this.frame = replay[idx1].Frame;
			state = ((StumpsReplay)replay[idx1]).state;

			if (((StumpsReplay)replay[idx1]).offset != null)
			{
				offset = new List<Vector3D>();
				for (int i = 0; i < ((StumpsReplay)replay[idx1]).offset.Count; i++)
					offset.Add(((StumpsReplay)replay[idx1]).offset[i].Copy());
			}
			else
				offset = null;


			if (((StumpsReplay)replay[idx1]).rotation != null)
			{
				rotation = new List<Vector3D>();
				for (int i = 0; i < ((StumpsReplay)replay[idx1]).rotation.Count; i++)
					rotation.Add(((StumpsReplay)replay[idx1]).rotation[i].Copy());
			}
			else
				rotation = null;

			if (((StumpsReplay)replay[idx1]).rvelocity != null)
			{
				rvelocity = new List<Vector3D>();
				for (int i = 0; i < ((StumpsReplay)replay[idx1]).rvelocity.Count; i++)
					rvelocity.Add(((StumpsReplay)replay[idx1]).rvelocity[i].Copy());
			}
			else
				rvelocity = null;

			if (((StumpsReplay)replay[idx1]).velocity != null)
			{
				velocity = new List<Vector3D>();
				for (int i = 0; i < ((StumpsReplay)replay[idx1]).velocity.Count; i++)
					velocity.Add(((StumpsReplay)replay[idx1]).velocity[i].Copy());
			}
			else
				velocity = null;

			if (((StumpsReplay)replay[idx1]).brotation != null)
			{
				brotation = new List<Vector3D>();
				for (int i = 0; i < ((StumpsReplay)replay[idx1]).brotation.Count; i++)
					brotation.Add(((StumpsReplay)replay[idx1]).brotation[i].Copy());
			}
			else
				brotation = null;

			if (((StumpsReplay)replay[idx1]).boffset != null)
			{
				boffset = new List<Vector3D>();
				for (int i = 0; i < ((StumpsReplay)replay[idx1]).boffset.Count; i++)
					boffset.Add(((StumpsReplay)replay[idx1]).boffset[i].Copy());
			}
			else
				boffset = null;

			if (((StumpsReplay)replay[idx1]).bvelocity != null)
			{
				bvelocity = new List<Vector3D>();
				for (int i = 0; i < ((StumpsReplay)replay[idx1]).bvelocity.Count; i++)
					bvelocity.Add(((StumpsReplay)replay[idx1]).bvelocity[i].Copy());
			}
			else
				bvelocity = null;

			if (((StumpsReplay)replay[idx1]).brvelocity != null)
			{
				brvelocity = new List<Vector3D>();
				for (int i = 0; i < ((StumpsReplay)replay[idx1]).brvelocity.Count; i++)
					brvelocity.Add(((StumpsReplay)replay[idx1]).brvelocity[i].Copy());
			}
			else
				brvelocity = null;
		}

		/// <summary>
		/// Same restore as the float overload but without skipping nulls, so idx must point at a
		/// non-null entry or the first access throws NullReferenceException.
		/// </summary>
		public override void SetReplay(int idx)
		{ 
			this.previousPosition = replay[idx].PreviousPosition != null ? replay[idx].PreviousPosition.Copy() : null;
			this.ar = replay[idx].Position.Copy();
			this.animation = replay[idx].Animation;
			this.frame = replay[idx].Frame;
			this.state = ((StumpsReplay)replay[idx]).state;

			if (((StumpsReplay)replay[idx]).offset != null)
			{
				offset = new List<Vector3D>();
				for (int i = 0; i < ((StumpsReplay)replay[idx]).offset.Count; i++)
					offset.Add(((StumpsReplay)replay[idx]).offset[i].Copy());
			}
			else
				offset = null;


			if (((StumpsReplay)replay[idx]).rotation != null)
			{
				rotation = new List<Vector3D>();
				for (int i = 0; i < ((StumpsReplay)replay[idx]).rotation.Count; i++)
					rotation.Add(((StumpsReplay)replay[idx]).rotation[i].Copy());
			}
			else
				rotation = null;

			if (((StumpsReplay)replay[idx]).rvelocity != null)
			{
				rvelocity = new List<Vector3D>();
				for (int i = 0; i < ((StumpsReplay)replay[idx]).rvelocity.Count; i++)
					rvelocity.Add(((StumpsReplay)replay[idx]).rvelocity[i].Copy());
			}
			else
				rvelocity = null;

			if (((StumpsReplay)replay[idx]).velocity != null)
			{
				velocity = new List<Vector3D>();
				for (int i = 0; i < ((StumpsReplay)replay[idx]).velocity.Count; i++)
					velocity.Add(((StumpsReplay)replay[idx]).velocity[i].Copy());
			}
			else
				velocity = null;

			if (((StumpsReplay)replay[idx]).brotation != null)
			{
				brotation = new List<Vector3D>();
				for (int i = 0; i < ((StumpsReplay)replay[idx]).brotation.Count; i++)
					brotation.Add(((StumpsReplay)replay[idx]).brotation[i].Copy());
			}
			else
				brotation = null;

			if (((StumpsReplay)replay[idx]).boffset != null)
			{
				boffset = new List<Vector3D>();
				for (int i = 0; i < ((StumpsReplay)replay[idx]).boffset.Count; i++)
					boffset.Add(((StumpsReplay)replay[idx]).boffset[i].Copy());
			}
			else
				boffset = null;

			if (((StumpsReplay)replay[idx]).bvelocity != null)
			{
				bvelocity = new List<Vector3D>();
				for (int i = 0; i < ((StumpsReplay)replay[idx]).bvelocity.Count; i++)
					bvelocity.Add(((StumpsReplay)replay[idx]).bvelocity[i].Copy());
			}
			else
				bvelocity = null;

			if (((StumpsReplay)replay[idx]).brvelocity != null)
			{
				brvelocity = new List<Vector3D>();
				for (int i = 0; i < ((StumpsReplay)replay[idx]).brvelocity.Count; i++)
					brvelocity.Add(((StumpsReplay)replay[idx]).brvelocity[i].Copy());
			}
			else
				brvelocity = null;
		}

		/// <summary>
		/// r must be a StumpsReplay or the cast throws InvalidCastException.
		/// </summary>
		public override void SetReplay(GameObjectReplay r)
		{ 
			this.previousPosition = r.PreviousPosition != null ? r.PreviousPosition.Copy() : null;
			this.ar = r.Position.Copy();
			this.animation = r.Animation;
			this.frame = r.Frame;
			this.state = ((StumpsReplay)r).state;

			if (((StumpsReplay)r).offset != null)
			{
				offset = new List<Vector3D>();
				for (int i = 0; i < ((StumpsReplay)r).offset.Count; i++)
					offset.Add(((StumpsReplay)r).offset[i].Copy());
			}
			else
				offset = null;


			if (((StumpsReplay)r).rotation != null)
			{
				rotation = new List<Vector3D>();
				for (int i = 0; i < ((StumpsReplay)r).rotation.Count; i++)
					rotation.Add(((StumpsReplay)r).rotation[i].Copy());
			}
			else
				rotation = null;

			if (((StumpsReplay)r).rvelocity != null)
			{
				rvelocity = new List<Vector3D>();
				for (int i = 0; i < ((StumpsReplay)r).rvelocity.Count; i++)
					rvelocity.Add(((StumpsReplay)r).rvelocity[i].Copy());
			}
			else
				rvelocity = null;

			if (((StumpsReplay)r).velocity != null)
			{
				velocity = new List<Vector3D>();
				for (int i = 0; i < ((StumpsReplay)r).velocity.Count; i++)
					velocity.Add(((StumpsReplay)r).velocity[i].Copy());
			}
			else
				velocity = null;

			if (((StumpsReplay)r).brotation != null)
			{
				brotation = new List<Vector3D>();
				for (int i = 0; i < ((StumpsReplay)r).brotation.Count; i++)
					brotation.Add(((StumpsReplay)r).brotation[i].Copy());
			}
			else
				brotation = null;

			if (((StumpsReplay)r).boffset != null)
			{
				boffset = new List<Vector3D>();
				for (int i = 0; i < ((StumpsReplay)r).boffset.Count; i++)
					boffset.Add(((StumpsReplay)r).boffset[i].Copy());
			}
			else
				boffset = null;

			if (((StumpsReplay)r).bvelocity != null)
			{
				bvelocity = new List<Vector3D>();
				for (int i = 0; i < ((StumpsReplay)r).bvelocity.Count; i++)
					bvelocity.Add(((StumpsReplay)r).bvelocity[i].Copy());
			}
			else
				bvelocity = null;

			if (((StumpsReplay)r).brvelocity != null)
			{
				brvelocity = new List<Vector3D>();
				for (int i = 0; i < ((StumpsReplay)r).brvelocity.Count; i++)
					brvelocity.Add(((StumpsReplay)r).brvelocity[i].Copy());
			}
			else
				brvelocity = null;
		}

		/// <summary>
		/// Records the current state; a frame equal to the last recorded one is stored as null
		/// </summary>
		public override void AddReplay()
		{
			// Nothing is recorded while DoUpdate is false, so replay indices then stop matching
			// frames.
			if (GameObjectReplay.DoUpdate)
			{	
				StumpsReplay state = new StumpsReplay(this);

				if (replay.Count == 0)
				{
					replay.Add(state);
					return;
				}

				int last = replay.Count - 1;
				bool same = true;
				// Scans back past nulls to the most recent real snapshot and compares only with
				// that one. For example, with [A, null, null], a state equal to A appends null,
				// and a different state appends the new snapshot. Either way, one entry is added
				// per call.
				for (int i = last; i >= 0; i--)
				{
					if (replay[i] == null)
					{
						continue;
					}
					else if (!state.IsSame((StumpsReplay)replay[i]))
					{
						same = false;
						break;
					}
					else
						break;
				}

				if (!same)
					replay.Add(state);
				else
					replay.Add(null);
			}
		}

		/// <summary>
		/// Writes three lines, "x,y,z" in the invariant culture, the animation name, then the
		/// frame; the motion lists are not written, so a reloaded wicket starts at rest.
		/// </summary>
		public void Serialize(System.Text.StringBuilder dat)
		{
			dat.AppendLine(ar.X.ToString(CultureInfo.InvariantCulture) + "," + ar.Y.ToString(CultureInfo.InvariantCulture) + "," + ar.Z.ToString(CultureInfo.InvariantCulture));
			dat.AppendLine(animation);
			dat.AppendLine("" + frame);
		}

		public void Deserialize(System.IO.StringReader dat)
		{
			// The coordinates are parsed with the invariant culture, matching Serialize; a missing
			// line makes ReadLine return null and the Split throw.
			string [] coordinates = dat.ReadLine().Split(',');
			ar.X = float.Parse(coordinates[0], CultureInfo.InvariantCulture);
			ar.Y = float.Parse(coordinates[1], CultureInfo.InvariantCulture);
			ar.Z = float.Parse(coordinates[2], CultureInfo.InvariantCulture);
			animation = dat.ReadLine();
			frame = int.Parse(dat.ReadLine());
		}

		/// <summary>
		/// Builds the stump and bail meshes from cube faces, registers them in ModelCache if
		/// absent, then loads the options file.
		/// </summary>
		public Stumps()
		{
			this.id = "Stumps";
			this.sheet = "stumps";
			this.sprite = "stumps";
			this.animation = "base";
			this.frame = 0;
			replay = new List<GameObjectReplay>();

			List<IsoModel> c = new List<IsoModel>();

			TextureManager.Instance.AddTexture(".\\textures\\stump_texture.bmp", new Resources.Textures.TextureDescription());
			TextureManager.Instance.AddTexture(".\\textures\\bail_texture.bmp", new Resources.Textures.TextureDescription());

			#region Loop
			// Pass 0 builds the stump and pass 1 builds the bail; the c[0] and c[1] uses below
			// depend on this order.
			for (int j = 0; j < 2; j++)
			{ 
				IsoModel m = new IsoModel();

				if (j == 0)
					m.Texture = TextureManager.Instance.GetTexture(".\\textures\\stump_texture.bmp");
				else
					m.Texture = TextureManager.Instance.GetTexture(".\\textures\\bail_texture.bmp");
				

				if (j == 0)
				{
					// Stump faces span -1..1 in X and Y and 0..1 in Z, with texture coordinates
					// given in pixels.
					m.AddQuad(0.000001f, new Vector3D(-1, -1, 1), new Vector3D(1, -1, 1), new Vector3D(1, 1, 1), new Vector3D(-1, 1, 1),
						new Vector2D(26, 0), new Vector2D(36, 0), new Vector2D(36, 9), new Vector2D(26, 9), 4);
					m.AddQuad(0.000001f, new Vector3D(-1, -1, 0), new Vector3D(1, -1, 0), new Vector3D(1, 1, 0), new Vector3D(-1, 1, 0),
						new Vector2D(26, 0), new Vector2D(36, 0), new Vector2D(36, 9), new Vector2D(26, 9), 4);

					m.AddQuad(0.000001f, new Vector3D(-1, 1, 0), new Vector3D(1, 1, 0), new Vector3D(1, 1, 1), new Vector3D(-1, 1, 1),
								new Vector2D(37, 0), new Vector2D(63, 0), new Vector2D(63, 252), new Vector2D(37, 252), 4);

					m.AddQuad(0.000001f, new Vector3D(-1, -1, 0), new Vector3D(1, -1, 0), new Vector3D(1, -1, 1), new Vector3D(-1, -1, 1),
						new Vector2D(0, 0), new Vector2D(25, 0), new Vector2D(25, 252), new Vector2D(0, 252), 4);

					m.AddQuad(0.000001f, new Vector3D(-1, -1, 0), new Vector3D(-1, 1, 0), new Vector3D(-1, 1, 1), new Vector3D(-1, -1, 1),
						new Vector2D(26, 0), new Vector2D(26, 252), new Vector2D(36, 252), new Vector2D(36, 0), 4);
					m.AddQuad(0.000001f, new Vector3D(1, -1, 0), new Vector3D(1, 1, 0), new Vector3D(1, 1, 1), new Vector3D(1, -1, 1),
						new Vector2D(26, 0), new Vector2D(26, 252), new Vector2D(36, 252), new Vector2D(36, 0), 4);
					
					// Converts pixel texture coordinates to fractions of 256, so 252 becomes about
					// 0.984.
					for (int i = 0; i < m.TexCoord.Count; i++)
					{
						for (int k = 0; k < m.TexCoord[i].Length; k++)
						{
							m.TexCoord[i][k].X /= 256.0f;
							m.TexCoord[i][k].Y /= 256.0f;
						}
					}
				}
				else
				{
					// Bail faces span -1..1 on all three axes, so Center and Ground below act on a
					// box twice as tall as the stump's unit height.
					m.AddQuad(0.000001f, new Vector3D(-1, -1, 1), new Vector3D(1, -1, 1), new Vector3D(1, 1, 1), new Vector3D(-1, 1, 1),
						new Vector2D(0, 0), new Vector2D(23, 0), new Vector2D(23, 78), new Vector2D(0, 78), 4);
					
					m.AddQuad(0.000001f, new Vector3D(-1, -1, -1), new Vector3D(1, -1, -1), new Vector3D(1, 1, -1), new Vector3D(-1, 1, -1),
						new Vector2D(0, 0), new Vector2D(0, 13), new Vector2D(23, 13), new Vector2D(0, 13), 4);
					m.AddQuad(0.000001f, new Vector3D(-1, 1, -1), new Vector3D(1, 1, -1), new Vector3D(1, 1, 1), new Vector3D(-1, 1, 1),
						new Vector2D(0, 0), new Vector2D(0, 13), new Vector2D(23, 13), new Vector2D(0, 13), 4);
					m.AddQuad(0.000001f, new Vector3D(-1, -1, -1), new Vector3D(1, -1, -1), new Vector3D(1, -1, 1), new Vector3D(-1, -1, 1),
						new Vector2D(0, 0), new Vector2D(0, 13), new Vector2D(23, 13), new Vector2D(0, 13), 4);

					m.AddQuad(0.000001f, new Vector3D(-1, -1, -1), new Vector3D(-1, 1, -1), new Vector3D(-1, 1, 1), new Vector3D(-1, -1, 1),
						new Vector2D(0, 0), new Vector2D(0, 13), new Vector2D(23, 13), new Vector2D(0, 13), 4);
					m.AddQuad(0.000001f, new Vector3D(1, -1, -1), new Vector3D(1, 1, -1), new Vector3D(1, 1, 1), new Vector3D(1, -1, 1),
						new Vector2D(0, 0), new Vector2D(0, 13), new Vector2D(23, 13), new Vector2D(0, 13), 4);

					// Bail texture coordinates are divided by 128 instead, so 78 becomes about
					// 0.609.
					for (int i = 0; i < m.TexCoord.Count; i++)
					{
						for (int k = 0; k < m.TexCoord[i].Length; k++)
						{
							m.TexCoord[i][k].X /= 128.0f;
							m.TexCoord[i][k].Y /= 128.0f;
						}
					}
				}
				// Triangulate returns a new model, which replaces m.
				m = m.Triangulate(0.000001f);

				if (j == 0)
					m.Cylinderize(0.0001f, 2, 1);
				else
					m.Cylinderize(0.0001f, 1, 1);

				m.Normalize();
				m.Center(null);
				m.Ground(null);

				// Scales each vertex component-wise: stumps by (1.5, 1.5, h), so with h = 10 a
				// unit-tall stump becomes 10 tall; bails by (3.5, 1, 0.5).
				for (int i = 0; i < m.Vertex.Count; i++)
				{
					if (j == 0)
					{
						m.Vertex[i] = m.Vertex[i].Multiply(new Vector3D(1.5f, 1.5f, (float)h));
						m.Ground(null);
					}
					else
					{
						m.Vertex[i] = m.Vertex[i].Multiply(new Vector3D(3.5f, 1f, 0.5f));
						m.Ground(null);
					}
				}
				
				c.Add(m);
				
			}
			#endregion Loop

			OptionsManager.Instance.Use3D = true;

			Game.Ignore = true;
			// The models are cached under fixed names, so only the first Stumps instance registers
			// its meshes; later instances build meshes that go unused and render the cached ones.
			if (ModelCache.FetchModel("stump") == null)
			{
				var temp = new Resources.Models.AnimatedModel(c[0]);
				temp.cullFaces = false;
				temp.scaleZ = 1f;
				temp.Prepare();
				ModelCache.AddModel("stump", temp);
			}
			if (ModelCache.FetchModel("bail") == null)
			{
				var temp = new Resources.Models.AnimatedModel(c[1]);
				temp.cullFaces = false;
				temp.scaleZ = 0.125f;
				temp.Prepare();
				ModelCache.AddModel("bail", temp);
			}
			Game.Ignore = false;

			OptionsManager.Instance.Load(Game.APPFOLDER + "\\data\\options.ini");

			// Motion lists start null so that the first Render places the stumps upright at ar.
			rotation = null;
			rvelocity = null;
			offset = null;
			velocity = null;
			boffset = null;
			bvelocity = null;
		}

		/// <summary>
		/// The setter assigns the animation field through SwitchAnimation, not the Animation
		/// property, so changing State never triggers the impact logic.
		/// </summary>
		public StumpState State
		{
			get
			{ return state; }
			set
			{
				state = value;
				SwitchAnimation();
			}
		}

		/// <summary>
		/// Clears all motion lists and spin signs so the next Render rebuilds the wicket upright
		/// from ar; cv and matrix keep their values.
		/// </summary>
		public void Reset()
		{
			for (int i = 0; i < 3; i++)
				dir[i] = 0;

			rotation = null;
			rvelocity = null;
			offset = null;
			velocity = null;
			boffset = null;
			bvelocity = null;

			brvelocity = null;
			brotation = null;
		}

		public override string Animation
		{
			get
			{
				return base.Animation;
			}
			set
			{
				// In 3D mode, "broken" starts the impact, and any other value zeroes cv.
				base.Animation = value;

				if (OptionsManager.Instance.Use3D) // In 3D mode
				{
					if (value.CompareTo("broken") == 0)
					{
						Ball.Instance.Model.GetDimensions();
						Vector3D ballPosition = Ball.Instance.Position.Copy();

						// boffset is built only inside this block, so when offset already exists,
						// boffset is left for Render to create.
						if (offset == null)
						{
							if (offset == null)
							{
								offset = new List<Vector3D>();
								for (int i = 0; i < 3; i++)
									offset.Add(new Vector3D(ar.X + border * i, ar.Y, ar.Z));
							}

							if (boffset == null)
							{
								boffset = new List<Vector3D>();
								for (int i = 0; i < 2; i++)
									boffset.Add(new Vector3D(ar.X + ((1+i)) + border * i, ar.Y, ar.Z + h));
							}
						}

						if (rotation == null)
						{
							rotation = new List<Vector3D>();
							for (int i = 0; i < 3; i++)
							{
								float omega = 0;
								rotation.Add(new Vector3D(omega, 0, 0));
							}
						}

						if (brotation == null)
						{
							brotation = new List<Vector3D>();
							// Both branches give 60, so omega is 60/360 * pi = pi/6, about 0.524
							// rad of initial bail tilt about X.
							float omega = (ar.Y > 0 ? 60 : 60)/360f* (float)Math.PI;
							for (int i = 0; i < 2; i++) brotation.Add(new Vector3D(omega, 0, 0));
						}

						for (int i = 0; i < 3; i++)
						{
							// Stump i is hit when the ball's X lies within border of it; anything
							// left of stump 0 or right of stump 2 also counts. With ar.X = 0 the
							// stumps sit at 0, 2.75 and 5.5, so ball X = 3 hits stumps 1 and 2,
							// and X = -4 hits stump 0.
							if (ballPosition.X >= offset[i].X - border && ballPosition.X <= offset[i].X + border || (i == 0 && ballPosition.X <= offset[0].X || i == 2 && ballPosition.X >= offset[2].X))
							{
								float orig_xvel = Ball.Instance.Velocity.X;
								float orig_yvel = Ball.Instance.Velocity.Y;

								// Keeps each nonzero velocity component's sign but raises its size
								// to at least 0.1, so -0.03 becomes -0.1; a zero component stays
								// zero and adds no motion on that axis.
								if (orig_xvel < 0)
									orig_xvel = - Math.Max(Math.Abs(orig_xvel), 0.1f);
								if (orig_xvel > 0)
									orig_xvel = Math.Max(Math.Abs(orig_xvel), 0.1f);
								if (orig_yvel < 0)
									orig_yvel = -Math.Max(Math.Abs(orig_yvel), 0.1f);
								if (orig_yvel > 0)
									orig_yvel = Math.Max(Math.Abs(orig_yvel), 0.1f);

								// Pads the lists so index i exists even if they were reset or
								// restored shorter than three.
								if (rotation == null)
									rotation = new List<Vector3D>();

								while (rotation.Count <= i)
									rotation.Add(new Vector3D(0, 0, 0));

								if (rvelocity == null)
									rvelocity = new List<Vector3D>();

								while (rvelocity.Count <= i)
									rvelocity.Add(new Vector3D(0, 0, 0));

								// Keeps any existing Z tilt within -pi/2 to pi/2 before the new
								// spin is applied.
								if (rotation[i].Z < -Math.PI / 2.0)
									rotation[i].Z = (float)-Math.PI / 2.0f;
								if (rotation[i].Z > Math.PI / 2.0)
									rotation[i].Z = (float)Math.PI / 2.0f;
								
								// Be careful
								rvelocity[i].X = - orig_yvel * 0.01f * Ball.Instance.Velocity.Length()/ 1.5f;
								// Spin is about 1/150 of the ball's velocity components times its
								// speed. With ball velocity (2, 0, 0), orig_xvel is 2 and Z spin =
								// 2 * 0.01 * 2 / 1.5 ≈ 0.0267, while X spin is 0.
								rvelocity[i].Z = orig_xvel * 0.01f * Ball.Instance.Velocity.Length()/1.5f;

								// Be careful
								// velocity now used for stump motion
								cv.X = orig_xvel * 0.33f * Ball.Instance.Velocity.Length()/16f;
								// cv is shared, so when two stumps are hit, the last one processed
								// sets it. With ball velocity (2, 0, 0), cv.X = 2 * 0.33 * 2 / 16
								// = 0.0825. velocity[i] stays zero here; Render copies cv in
								// later.
								cv.Y = orig_yvel * 0.33f * Ball.Instance.Velocity.Length()/16f;

								if (velocity == null)
									velocity = new List<Vector3D>();

								while (velocity.Count <= i) velocity.Add(new Vector3D(0, 0, 0));

								if (bvelocity == null)
									bvelocity = new List<Vector3D>();

								while (bvelocity.Count <= 2) bvelocity.Add(new Vector3D(0, 0, 0));

								if (brvelocity == null)
									brvelocity = new List<Vector3D>();

								while (brvelocity.Count <= 2) brvelocity.Add(new Vector3D(0, 0, 0));

								// For bail, velocity #0 is for bail # 0
								// and velocity # 1 is for bail #1

								List<int> bailIndices = new List<int>();
								// Bail 0 rests on stumps 0 and 1 and bail 1 on stumps 1 and 2, so
								// a hit on the middle stump launches both bails.
								if (i == 0 || i == 1) bailIndices.Add(0);
								if (i == 1 || i == 2) bailIndices.Add(1);

								for (int j = 0; j < bailIndices.Count; j++)
								{
									bvelocity[bailIndices[j]].X = orig_xvel * 0.33f * Ball.Instance.Velocity.Length()/16f;
									bvelocity[bailIndices[j]].Y = orig_yvel * 0.33f * Ball.Instance.Velocity.Length()/16f;
									// Each launched bail gets a small upward kick of 0.1, which
									// gravity in Render then pulls back down.
									bvelocity[bailIndices[j]].Z = 0.1f;

									brvelocity[bailIndices[j]].X = orig_xvel * 0.025f * Ball.Instance.Velocity.Length()/4f;
									brvelocity[bailIndices[j]].Y = orig_yvel * 0.025f * Ball.Instance.Velocity.Length()/4f;
								}
							}
						}
					}
					else
					{
						cv.X = 0;
						cv.Y = 0;
						cv.Z = 0;
					}
				}
			}
		}

		/// <summary>
		/// Maps the state to an animation name and restarts that animation at frame 0.
		/// </summary>
		private void SwitchAnimation()
		{
			switch (state)
			{
				case StumpState.Default:
					this.animation = "base";
					break;
				case StumpState.Hit:
					this.animation = "hit";
					break;
			}
			this.frame = 0;
		}

		/// <summary>
		/// Does nothing; all wicket motion advances in Render and RenderShadow instead.
		/// </summary>
		public override void Update (float ratio, bool constrain = false)
		{}

		/// <summary>
		/// Width of the wicket: three stumps of width 1.5 set border apart.
		/// </summary>
		public override float Width
		{
			// With border 2.75 this is 2 * 2.75 + 1.5 = 7.
			get { return border * 2 + 1.5f; }
		}

		/// <summary>
		/// Height of the stumps.
		/// </summary>
		public override float Height
		{
			get { return h; }
		}

		/// <summary>
		/// Combines the boxes of all three stumps, each taken from the matrix that the last Render
		/// stored. Before any Render it returns an inverted box (mins at float.MaxValue, maxes at
		/// float.MinValue), so Z checks against 0 fail.
		/// </summary>
		public Vector3D[] GetBoundingBox()
		{
			bounds[0] = new Vector3D(float.MaxValue, float.MaxValue, float.MaxValue);
			bounds[1] = new Vector3D(float.MinValue, float.MinValue, float.MinValue);

			var m = ModelCache.FetchModel("stump");

			for (int i = 0; i < 3; i++)
			{
				if (i >= matrix.Count)
					continue;
				Vector3D[] p = m.GetBoundingBox("base", 0, matrix[i]);
				// Min
				if (p[0].X < bounds[0].X)
					bounds[0].X = p[0].X;
				if (p[0].Y < bounds[0].Y)
					bounds[0].Y = p[0].Y;
				if (p[0].Z < bounds[0].Z)
					bounds[0].Z = p[0].Z;

				// Max
				if (p[1].X > bounds[1].X)
					bounds[1].X = p[1].X;
				if (p[1].Y > bounds[1].Y)
					bounds[1].Y = p[1].Y;
				if (p[1].Z > bounds[1].Z)
					bounds[1].Z = p[1].Z;
			}

			return bounds;
		}


		/// <summary>
		/// Lazily builds default placement, steps the motion by ratio, then draws three stumps and
		/// two bails. Each call mutates the shared motion state.
		/// </summary>
		public override void Render(float ratio, Camera2D camera)
		{
			if (OptionsManager.Instance.Use3D) // In 3D mode
			{
				if (offset == null)
				{
					offset = new List<Vector3D>();
					for (int i = 0; i < 3; i++)
						offset.Add(new Vector3D(ar.X + border * i, ar.Y, ar.Z));
				}
				if (boffset == null)
				{
					boffset = new List<Vector3D>();
					for (int i = 0; i < 2; i++)
						boffset.Add(new Vector3D(ar.X + ((1 + i)) + border * i, ar.Y, ar.Z + h));
				}

				if (rotation == null)
				{
					rotation = new List<Vector3D>();
					float omega = 0;
					for (int i = 0; i < 3; i++)
						rotation.Add(new Vector3D(omega, 0, 0));
				}

				if (brotation == null)
				{
					brotation = new List<Vector3D>();
					float omega = (ar.Y > 0 ? 60 : 60)/360f* (float)Math.PI;
					for (int i = 0; i < 2; i++)
						brotation.Add(new Vector3D(omega, 0, 0));
				}

				// Cause physics
				if (velocity != null)
				{
					for (int i = 0; i < 3; i++)
					{
						if (i < velocity.Count)
						{
							// Straight-line motion; velocity[i] stays zero until the stump has
							// tipped far enough for cv to be copied in.
							offset[i] = offset[i].Add(velocity[i].Multiply(ratio));
						}
					}
				}

				if (bvelocity != null)
				{
					for (int i = 0; i < 2; i++)
					{
						if (i < bvelocity.Count)
						{
							boffset[i] = boffset[i].Add(bvelocity[i].Multiply(ratio));
							// Ground bounce for bails. Below Z 0.1 the bail snaps to 0, its
							// vertical speed reverses at half size (-0.2 becomes 0.1), its
							// horizontal speed keeps 75 percent, and its spin reverses at a
							// quarter.
							if (boffset[i].Z < 0.1f )
							{
								boffset[i].Z =  0f;
								bvelocity[i].Z *= -0.5f;
								bvelocity[i].X *= 0.75f;
								bvelocity[i].Y *= 0.75f;
								brvelocity[i] = brvelocity[i].Multiply (-0.25f);
							}
							// Gravity is added only while a bail is above Z = 0, so it is skipped
							// on the step a bail snaps to the ground.
							if (boffset[i].Z > 0f)
								bvelocity[i] = bvelocity[i].Add(Physics.Physics.ApplyGravity(0.00982f).Multiply(ratio));
						}
					}
				}
				
				if (rvelocity != null)
				{
					for (int i = 0; i < 3; i++)
					{
						if (i < rvelocity.Count)
						{
							rotation[i] = rotation[i].Add(rvelocity[i].Multiply(ratio));

			    			// Once a stump's X tilt passes pi/4 (about 0.785 rad) either way, it
			    			// starts sliding with the shared cv.
			    			if (rotation[i].X <= -Math.PI/4 || rotation[i].X >  Math.PI/4)
							{
			    				velocity[i].X = cv.X;
			    				velocity[i].Y = cv.Y;
							}

			    			// After the spin sign is captured, X spin is nudged by 0.0125 per
			    			// frame toward 0.1 in that direction, working against the decay below.
			    			if (dir[i] == -1 && rvelocity[i].X > -0.1f)
			    				rvelocity[i].X -= 0.0125f; // be careful
			    			
							else if (dir[i] == 1 && rvelocity[i].X < 0.1f)
		    					rvelocity[i].X += 0.0125f; // be careful

			    			// The box is the union of all three stumps from the previous Render.
			    			// When any part dips below Z = 0, each spinning stump captures its
			    			// spin sign the first time and has its X spin halved.
			    			Vector3D[] lp = GetBoundingBox();
		    				if (lp[0].Z < 0 || lp[1].Z < 0)
			    			{
			    				if (dir[i] == 0)
			    					dir[i] = Math.Sign(rvelocity[i].X);
			    				rvelocity[i].X *= 0.5f;
			    			}

							// Wraps Y and Z into -2pi..2pi; X is left unwrapped here.
							while (rotation[i].Y < -Math.PI*2)
								rotation[i].Y += (float)Math.PI * 2;
							while (rotation[i].Z < -Math.PI*2)
								rotation[i].Z += (float)Math.PI * 2;

							while (rotation[i].Y > Math.PI*2)
								rotation[i].Y -= (float)Math.PI * 2;
							while (rotation[i].Z > Math.PI*2)
								rotation[i].Z -= (float)Math.PI * 2;

							// Spin decays to 40 percent every call, so 0.0267 becomes 0.0107 and
							// then 0.0043 when nothing else adds to it.
							rvelocity[i] = rvelocity[i].Multiply(0.4f);
						}
					}
				}

				if (brvelocity != null)
				{
					for (int i = 0; i < 2; i++)
					{
						if (i < brvelocity.Count)
						{
							brotation[i] = brotation[i].Add(brvelocity[i].Multiply(ratio));

							while (brotation[i].X < -Math.PI*2)
								brotation[i].X += (float)Math.PI * 2;
							while (brotation[i].Y < -Math.PI*2)
								brotation[i].Y += (float)Math.PI * 2;
							while (brotation[i].Z < -Math.PI*2)
								brotation[i].Z += (float)Math.PI * 2;

							while (brotation[i].X > Math.PI*2)
								brotation[i].X -= (float)Math.PI * 2;
							while (brotation[i].Y > Math.PI*2)
								brotation[i].Y -= (float)Math.PI * 2;
							while (brotation[i].Z > Math.PI*2)
								brotation[i].Z -= (float)Math.PI * 2;
						}
					}
				}
				var m = ModelCache.FetchModel("stump");

				// The three matrices are allocated once and then overwritten in place each frame.
				if (matrix.Count == 0)
				for (int i = 0; i < 3; i++)
					matrix.Add(new float[16]);

				for (int i = 0; i < 3; i++)
				{
					// The returned transform values are copied into the persistent arrays that
					// GetBoundingBox reads.
					float[] storematrix = m.Render3D(rotation[i], offset[i], null, "base", 0f, false, null, 0);
								
					for (int k = 0; k < 16; k++)
						matrix[i][k] = storematrix[k];
				}

				m = ModelCache.FetchModel("bail");

				for (int i = 0; i < 2; i++)
					m.Render3D(brotation[i], boffset[i], null, "base", 0f, false, null, 0);

			}
		}

		/// <summary>
		/// Steps the same shared motion state as Render and then casts shadows for every piece. Its
		/// defaults differ: stumps and bails are placed 1 unit further along X, and whichever of
		/// Render or RenderShadow first sees null lists fixes the starting positions.
		/// </summary>
		public void RenderShadow(int lights, float ratio, Camera2D camera)
		{
			if (OptionsManager.Instance.Use3D) // In 3D mode
			{
				if (offset == null)
				{
					offset = new List<Vector3D>();
					for (int i = 0; i < 3; i++)
						offset.Add(new Vector3D(1 + ar.X + border * i, ar.Y, ar.Z));
				}
				if (boffset == null)
				{
					boffset = new List<Vector3D>();
					for (int i = 0; i < 2; i++)
						boffset.Add(new Vector3D(1 + ar.X + ((1 + i)) + border * i, ar.Y, ar.Z + h));
				}

				if (rotation == null)
				{
					rotation = new List<Vector3D>();
					float omega = 0;
					for (int i = 0; i < 3; i++)
						rotation.Add(new Vector3D(omega, 0, 0));
				}

				if (brotation == null)
				{
					brotation = new List<Vector3D>();
					float omega = (ar.Y > 0 ? 60 : 60)/360f* (float)Math.PI;
					for (int i = 0; i < 2; i++)
						brotation.Add(new Vector3D(omega, 0, 0));
				}

				// Cause physics
				if (velocity != null)
				{
					for (int i = 0; i < 3; i++)
					{
						if (i < velocity.Count)
						{
							offset[i] = offset[i].Add(velocity[i].Multiply(ratio));
						}
					}
				}
				if (bvelocity != null)
				{
					for (int i = 0; i < 2; i++)
					{
						if (i < bvelocity.Count)
						{
							boffset[i] = boffset[i].Add(bvelocity[i].Multiply(ratio));
							// h / 2 is integer division, so the bail floor here is -5 for h = 10
							// (h = 7 would give -3) rather than Render's 0.
							if (boffset[i].Z < -h / 2)
							{
								boffset[i].Z = -h / 2;
								bvelocity[i].Z *= -0.5f;
								bvelocity[i].X *= 0.75f;
								bvelocity[i].Y *= 0.75f;
								brvelocity[i] = brvelocity[i].Multiply (-0.25f);
							}
							// Gravity keeps applying while the bail's speed exceeds 0.0001,
							// including while it rests on the floor.
							if (bvelocity[i].Length() > 0.0001f )
								bvelocity[i] = bvelocity[i].Add(Physics.Physics.ApplyGravity(0.00982f).Multiply(ratio));
						}
					}
				}
				
				if (rvelocity != null)
				{
					for (int i = 0; i < 3; i++)
					{
						if (i < rvelocity.Count)
						{
							// Unlike Render, this also wraps the X angle and applies no spin
							// decay, spin-sign capture or sliding.
							rotation[i] = rotation[i].Add(rvelocity[i].Multiply(ratio));

							while (rotation[i].X < -Math.PI*2)
								rotation[i].X += (float)Math.PI * 2;
							while (rotation[i].Y < -Math.PI*2)
								rotation[i].Y += (float)Math.PI * 2;
							while (rotation[i].Z < -Math.PI*2)
								rotation[i].Z += (float)Math.PI * 2;

							while (rotation[i].X > Math.PI*2)
								rotation[i].X -= (float)Math.PI * 2;
							while (rotation[i].Y > Math.PI*2)
								rotation[i].Y -= (float)Math.PI * 2;
							while (rotation[i].Z > Math.PI*2)
								rotation[i].Z -= (float)Math.PI * 2;
						}
					}
				}

				if (brvelocity != null)
				{
					for (int i = 0; i < 2; i++)
					{
						if (i < brvelocity.Count)
						{
							brotation[i] = brotation[i].Add(brvelocity[i].Multiply(ratio));

							while (brotation[i].X < -Math.PI*2)
								brotation[i].X += (float)Math.PI * 2;
							while (brotation[i].Y < -Math.PI*2)
								brotation[i].Y += (float)Math.PI * 2;
							while (brotation[i].Z < -Math.PI*2)
								brotation[i].Z += (float)Math.PI * 2;

							while (brotation[i].X > Math.PI*2)
								brotation[i].X -= (float)Math.PI * 2;
							while (brotation[i].Y > Math.PI*2)
								brotation[i].Y -= (float)Math.PI * 2;
							while (brotation[i].Z > Math.PI*2)
								brotation[i].Z -= (float)Math.PI * 2;
						}
					}
				}

				var m = ModelCache.FetchModel("stump");

				if (matrix.Count == 0)
					for (int i = 0; i < 3; i++)
						matrix.Add(new float[16]);

				for (int i = 0; i < 3; i++)
				{
					// Each piece goes through Begin, Cache and End in that order with the same
					// rotation and offset.
					m.Begin3DShadow(rotation[i], offset[i], null, "base", 0f, false);
					m.Cache3DShadow(lights, rotation[i], offset[i], null, "base", 0f, false);
					m.End3DShadow(rotation[i], offset[i], null, "base", 0f, false);
				}

				m = ModelCache.FetchModel("bail");

				for (int i = 0; i < 2; i++)
				{
					m.Begin3DShadow(brotation[i], boffset[i], null, "base", 0f, false);
					m.Cache3DShadow(lights, brotation[i], boffset[i], null, "base", 0f, false);
					m.End3DShadow(brotation[i], boffset[i], null, "base", 0f, false);
				}
			}
		}
	}
}
