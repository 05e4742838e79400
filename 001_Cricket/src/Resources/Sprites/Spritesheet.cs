/*
 * Loads a named set of sprites from an XML description and draws their frames with OpenGL; each
 * sprite holds named animations made of rectangular frames cut from one shared texture.
 * LoadSpriteSheet walks the parser's nodes with a small state machine (sheet, sprite, animation,
 * frame, texture). As closing tags arrive, it adds frames to animations, animations to sprites and
 * sprites to the dictionary keyed by name; closing a texture element registers it with
 * TextureManager. Frame tags can also create and transform iso models through IsoModelManager.
 * Every draw method finds its frame as spriteList[name].Animations[animation].Frames[frame] and
 * passes the texture's size; most wrap the call in Apply and Undo, while the Cache variants expect
 * BeginCache before them and EndCache after.
 */
using System;
using System.IO;
using System.Collections.Generic;

using Main = Cricket.Main;

using Utility.XML;
using Utility.Graphics;
using Resources.Logs;
using Resources.Textures;
using Resources.Sprites;

using Tao.OpenGl;

namespace Resources.Sprites
{
	/// <summary>
	/// Holds one texture name, its description and the sprites keyed by name. The texture field is
	/// what every blit binds or measures, so a sheet draws from a single texture at a time.
	/// </summary>
	public class Spritesheet
	{
		/// <summary>
		/// XMLParser.Parse returns this when the file parsed. The codes -1 and -2 are logged below
		/// as tag errors; any other value just skips loading.
		/// </summary>
		private const int SUCCESS = 0;

		/// <summary>
		/// Node type codes compared with XMLNode.Type: 1 is an opening tag holding child elements,
		/// 2 a leaf tag with a text value, 3 the closing tag of a compound element.
		/// </summary>
		private const int COMPOUND_CONTENT     = 1;
		private const int SIMPLE_CONTENT       = 2;
		private const int END_COMPOUND_CONTENT = 3;

		/// <summary>
		/// Parser states. The values 1 to 4 are nesting depths, so a closing frame, animation or
		/// sprite tag only decrements: frame end goes 4 to 3, animation end 3 to 2, sprite end 2 to
		/// 1. TEXTURE_DESCRIPTION sits outside that chain, and the closing texture tag sets
		/// SPRITE_START explicitly.
		/// </summary>
		private const int START               = 0;
		private const int SPRITES             = 1;
		private const int SPRITE_START        = 2;
		private const int SPRITE_ANIM         = 3;
		private const int SPRITE_ATTR         = 4;
		private const int TEXTURE_DESCRIPTION = 5;

		private const int LOG_INFORMATION = 0;
		private const int LOG_ERROR       = 2;

		private string				name;
		/// <summary>
		/// Key under which the texture is stored in TextureManager; every blit looks the texture up
		/// again by this name.
		/// </summary>
		private string				texture;
		/// <summary>
		/// Filtering and transparency settings handed to TextureManager.AddTexture when the texture
		/// element closes; a fresh one is created at each opening texture tag.
		/// </summary>
		private TextureDescription	description;

		/// <summary>
		/// Sprites keyed by Sprite.Name; AddSprite replaces an entry that has the same name.
		/// </summary>
		private Dictionary<string, Sprite>	spriteList;

		string					lastTexture;

		//--- constructors
		public Spritesheet()
		{
			// Starts with no sprites and no texture name; both must be set before any blit, since
			// the blit methods look the texture up by name.
			this.spriteList = new Dictionary<string, Sprite>();
		}

		/// <summary>
		/// Parses the file into this sheet. For paths containing "flag" it then computes a dominant
		/// colour for every frame of every animation from the texture's bitmap, which relies on
		/// LoadSpriteSheet having set texture and registered it.
		/// </summary>
		public Spritesheet(string filename)
		{
			this.spriteList = new Dictionary<string, Sprite>();
		
			Console.WriteLine("loading: "+filename);
			// Structural errors are logged and end the load early, keeping the sprites already
			// added. Parse exceptions from the scale, rotate and translate tags are not caught and
			// leave the constructor.
			this.LoadSpriteSheet(filename);

			// Case-sensitive substring test on the whole path, so a folder name containing flag
			// also selects this step.
			if (filename.IndexOf("flag") != -1)
			{
				foreach(string key in spriteList.Keys)
				{
					foreach(string animkey in spriteList[key].Animations.Keys)
					{
						for (int t=0; t<spriteList[key].Animations[animkey].Frames.Count; t++)
						{
							spriteList[key].Animations[animkey].Frames[t].CalculateDominantColour(TextureManager.Instance.GetTexture(texture).Bitmap);
						}
					}
				}
			}
		}

		public Spritesheet(byte[] data)
		{

		}

		//--- methods

		#region Properties

		public string Name
		{
			set { this.name = value; }
			get { return this.name; }
		}

		public string Texture
		{
			set { this.texture = value; }
			get { return this.texture; }
		}

		public TextureDescription TextureDescription
		{
			set { this.description = value; }
			get { return this.description; }
		}

		/// <summary>
		/// Writes the sheet in the element layout LoadSpriteSheet reads: spritesheet, sprite,
		/// texture, animation, then frame with x, y, w and h. Every sprite gets the same texture
		/// element, naming set_flags.bmp under the application folder with transparent 128,128,128,
		/// whatever this.Texture holds. Model-related frame tags are not written.
		/// </summary>
		public void SaveSpritesheet(string filename)
		{
			StreamWriter sw = new StreamWriter(filename);

			sw.WriteLine("<spritesheet name=\""+this.Name+"\">");

			foreach(Sprite sprite in this.Sprites.Values)
			{
				sw.WriteLine("\t<sprite name=\""+sprite.Name+"\">");

				sw.WriteLine("\t\t<texture name=\""+Main.Game.APPFOLDER+"\\textures\\set_flags.bmp\">");
				sw.WriteLine("\t\t\t<transparent>128,128,128</transparent>");
				sw.WriteLine("\t\t</texture>");

				//--- save animations
				foreach (SpriteAnimation animation in sprite.Animations.Values)
				{
					sw.WriteLine("\t\t<animation name=\""+animation.Name+"\">");

					foreach (SpriteFrame frame in animation.Frames)
					{
						sw.WriteLine("\t\t\t<frame>");
						// w and h are written from Width and Height; the loader turns them back
						// into the end corner as X2 = X1 + w - 1.
						sw.WriteLine("\t\t\t\t<x>"+frame.X1+"</x>");
						sw.WriteLine("\t\t\t\t<y>"+frame.Y1+"</y>");
						sw.WriteLine("\t\t\t\t<w>"+frame.Width+"</w>");
						sw.WriteLine("\t\t\t\t<h>"+frame.Height+"</h>");
						sw.WriteLine("\t\t\t</frame>");
					}

					sw.WriteLine("\t\t</animation>");
				}

				sw.WriteLine("\t</sprite>");
			}

			sw.WriteLine("</spritesheet>");

			sw.Close();
		}
		
		/// <summary>
		/// Builds the sheet from an XML file in one pass over the parser's nodes. Sprite, animation
		/// and frame objects stay in locals while open and go to their parent only when the
		/// matching closing tag arrives, so an element left unclosed is lost. Most structural
		/// errors log and return at once.
		/// </summary>
		private void LoadSpriteSheet(string filename)
		{
			XMLParser parser=new XMLParser();
			int n = parser.Parse(filename);

			// Only the two known error codes are logged; any other nonzero result is skipped by
			// the success check without a message.
			switch(n)
			{
				case -1:
					LogManager.Instance.AddMessage(LogManager.LOG_ERROR, "Error in spritesheet description. Mismatched tag in: "+filename);
				break;

				case -2:
					LogManager.Instance.AddMessage(LogManager.LOG_ERROR, "Error in spritesheet description. Non-terminated tag in: "+filename);
				break;
			}

			if (n==SUCCESS)
			{
				XMLNode node;
				node=parser.NextNode;

				Sprite sprite=null;
				SpriteAnimation animation=null;
				SpriteFrame frame=null;

				// Compound tags other than texture and spritesheet are accepted only in the state
				// matching their depth. In START, SPRITE_ATTR and TEXTURE_DESCRIPTION they fall
				// through every branch and are ignored.
				int state=START;

				string[] colours;
				int r, g, b;

				while (node!=null)
				{
					// Leaf values are read only inside a texture element or a frame; anywhere else
					// they are ignored.
					if (node.Type == SIMPLE_CONTENT)
					{
						if (state == TEXTURE_DESCRIPTION)
						{
							// Inside a texture element only transparent is allowed; any other leaf
							// tag aborts the whole load.
							if (node.Tag.CompareTo("transparent")==0)
							{
								try
								{
									// Expects "r,g,b". For example, "255,0,255" becomes
									// Colour(255, 0, 255, 0), with the components kept as given
									// and not scaled to 0..1. Fewer than three parts or a
									// non-integer throws, is logged and leaves Transparent
									// unchanged; extra parts are ignored.
									colours = node.Value.Split(',');
									r = int.Parse(colours[0]);
									g = int.Parse(colours[1]);
									b = int.Parse(colours[2]);
                                    this.TextureDescription.Transparent = new Colour((float)r, (float)g, (float)b, 0);

								}
								catch (Exception)
								{
									LogManager.Instance.AddMessage(LogManager.LOG_ERROR, "Error in spritesheet description. Expected an RGB triple. Got: "+node.Value+" in: "+filename+" @  line "+node.Line);
								}

							}
							else
							{
								LogManager.Instance.AddMessage(LogManager.LOG_ERROR, "Error in spritesheet description. Transparent tag expected but not found in: "+filename+" @  line "+node.Line);
								return;
							}
						}
						else
						{
							if (state==SPRITE_ATTR)
							{
								if (Main.GameObject.OptionsManager.Instance.OUT_DEBUG && Main.GameInstance.VERBOSE)
								{
									Main.GameInstance.NOPLn(node.Tag+" = "+node.Value);
								}

								// Frame position tags. x and y must come before w and h, because w
								// and h are converted using the X1 and Y1 already stored.
								if (node.Tag.CompareTo("x")==0)
								{
									try
									{
										frame.X1=int.Parse(node.Value);
									}
									catch (Exception)
									{
										LogManager.Instance.AddMessage(LogManager.LOG_ERROR, "Error in spritesheet description. Expected a floating point value. Got: "+node.Value+" in: "+filename+" @  line "+node.Line);
									}
								}
								else if (node.Tag.CompareTo("y")==0)
								{
									try
									{
										frame.Y1=int.Parse(node.Value);
									}
									catch (Exception)
									{
										LogManager.Instance.AddMessage(LogManager.LOG_ERROR, "Error in spritesheet description. Expected a floating point value. Got: "+node.Value+" in: "+filename+" @  line "+node.Line);
									}
								}
								else if (node.Tag.CompareTo("fix")==0)
								{
									// The transform tags fix, flip, scale, rotate, ground and
									// translate act only once a model tag has set frame.Model;
									// while it is empty they are ignored. Each fetches the model
									// from IsoModelManager by name and calls GetDimensions after
									// changing it, except ground.
									Main.GameObject.IsoModel  model;

									if (frame.Model.Length>0)
									{
										model = Main.GameObject.IsoModelManager.Instance.GetIsoModel(frame.Model);
										model.Fix();

										model.GetDimensions();
									}
								}
								else if (node.Tag.CompareTo("flip")==0)
								{
									bool  x, y, z;
									Main.GameObject.IsoModel  model;

									if (frame.Model.Length>0)
									{
										x=(node.Value.IndexOf("x")!=-1?true:false);
										y=(node.Value.IndexOf("y")!=-1?true:false);
										z=(node.Value.IndexOf("z")!=-1?true:false);

										x=y=false;

										// Flip receives the three flags as they stand at this
										// point.
										model=Main.GameObject.IsoModelManager.Instance.GetIsoModel(frame.Model);
										model.Flip(x, y, z);

										model.GetDimensions();
									}
								}
								else if (node.Tag.CompareTo("scale")==0)
								{
									string[] axis;
									float  sx, sy, sz;
									Main.GameObject.IsoModel  model;

									if (frame.Model.Length>0)
									{
										// Value is "x,y,z", for example "2,2,1". Unlike the x, y,
										// w and h tags there is no try here, so a malformed triple
										// throws out of LoadSpriteSheet.
										axis=node.Value.Split(',');
										sx=float.Parse(axis[0]);
										sy=float.Parse(axis[1]);
										sz=float.Parse(axis[2]);

										model=Main.GameObject.IsoModelManager.Instance.GetIsoModel(frame.Model);
										model.Scaling=new Cricket.Utility.Maths.Vector3D(sx, sy, sz);

										model.GetDimensions();
									}

								}
								else if (node.Tag.CompareTo("rotate")==0)
								{
									string[] axis;
									float  sx, sy, sz;
									Main.GameObject.IsoModel  model;

									if (frame.Model.Length>0)
									{
										// Same "x,y,z" format and same uncaught parse as scale;
										// the triple is stored as Rotation.
										axis = node.Value.Split(',');
										sx = float.Parse(axis[0]);
										sy = float.Parse(axis[1]);
										sz = float.Parse(axis[2]);

										model=Main.GameObject.IsoModelManager.Instance.GetIsoModel(frame.Model);
										model.Rotation=new Cricket.Utility.Maths.Vector3D(sx, sy, sz);

										model.GetDimensions();
									}
								}
								else if (node.Tag.CompareTo("ground")==0)
								{
									Main.GameObject.IsoModel  model;

									if (frame.Model.Length>0)
									{
										model = Main.GameObject.IsoModelManager.Instance.GetIsoModel(frame.Model);
										model.Ground();
									}
								}
								else if (node.Tag.CompareTo("translate")==0)
								{
									string[] axis;
									float  sx, sy, sz;
									Main.GameObject.IsoModel  model;

									if (frame.Model.Length>0)
									{
										// Same "x,y,z" format; here the three values go to
										// Translate instead of being stored.
										axis = node.Value.Split(',');
										sx = float.Parse(axis[0]);
										sy = float.Parse(axis[1]);
										sz = float.Parse(axis[2]);

										model=Main.GameObject.IsoModelManager.Instance.GetIsoModel(frame.Model);
										model.Translate(sx, sy, sz);

										model.GetDimensions();
									}
								}
								else if (node.Tag.CompareTo("model")==0)
								{
									string  p;
									Main.GameObject.IsoModel  model;

									// The model is registered with IsoModelManager only the first
									// time its name is seen, with frame.Material. A material tag
									// must therefore come before model to affect a new model.
									// Later frames naming the same model reuse it without centring
									// again.
									p=node.Value;
									frame.Model=p;
									
									if (!Main.GameObject.IsoModelManager.Instance.FindIsoModel(frame.Model))
									{
										Main.GameObject.IsoModelManager.Instance.AddIsoModel(frame.Model, frame.Material);
										model = Main.GameObject.IsoModelManager.Instance.GetIsoModel(frame.Model);
										model.Center(true, false, false);
										model.GetCenter();
										model.GetDimensions();
									}
								}
								else if (node.Tag.CompareTo("mtexture")==0)
								{
									string  p;
									Main.GameObject.IsoModel  model;

									p  =node.Value;
									// Unlike the transform tags this does not check frame.Model,
									// so it needs a model tag earlier in the same frame. The
									// texture is added with a default TextureDescription and then
									// fetched by the same name.
									model = Main.GameObject.IsoModelManager.Instance.GetIsoModel(frame.Model);
									TextureManager.Instance.AddTexture(p, new TextureDescription());
									model.Texture = TextureManager.Instance.GetTexture(p);
								}
								else if (node.Tag.CompareTo("material")==0)
								{
									string  p;

									p  =node.Value;
									// Only stored on the frame; it takes effect when a later model
									// tag registers a new model.
									frame.Material = p;
								}
								else if (node.Tag.CompareTo("w")==0)
								{
									try
									{
										// Stores the inclusive right edge: x=32 with w=16 gives X2
										// = 16 + 32 - 1 = 47. If w arrives before x, X2 is
										// computed from whatever X1 holds at that moment.
										frame.X2=int.Parse(node.Value)+frame.X1-1;
									}
									catch (Exception)
									{
										LogManager.Instance.AddMessage(LogManager.LOG_ERROR, "Error in spritesheet description. Expected a floating point value. Got: "+node.Value+" in: "+filename+" @  line "+node.Line);
									}
								}
								else if (node.Tag.CompareTo("h")==0)
								{
									try
									{
										// Same inclusive rule for the bottom edge: y=8 with h=8
										// gives Y2 = 15.
										frame.Y2=int.Parse(node.Value)+frame.Y1-1;
									}
									catch (Exception)
									{
										LogManager.Instance.AddMessage(LogManager.LOG_ERROR, "Error in spritesheet description. Expected a floating point value. Got: "+node.Value+" in: "+filename+" @  line "+node.Line);
									}
								}
								else
								{
									if (Main.GameInstance.VERBOSE)
									{
										Main.GameInstance.NOPLn("TAG: "+node.Tag);
									}

									// Any other leaf tag inside a frame aborts the load.
									LogManager.Instance.AddMessage(LogManager.LOG_ERROR, "Error in spritesheet description. x/y/w/h tag expected but not found in: "+filename+" @  line "+node.Line);
									return;
								}
							}
						}

					}
					else if (node.Type == COMPOUND_CONTENT)
					{
						// Checked before the state tests, so a texture element is accepted at any
						// depth. It switches to TEXTURE_DESCRIPTION until its closing tag returns
						// to SPRITE_START.
						if (node.Tag.CompareTo("texture")==0)
						{
							if (node.Attribute==null || node.Attribute.Count==0)
							{
								LogManager.Instance.AddMessage(LogManager.LOG_ERROR, "Error in spritesheet description. Texture name expected but not found in: "+filename+" @  line "+node.Line);
								return;
							}
					
							// Only the first attribute is read, whatever its name. Each texture
							// element overwrites Texture, so with several sprites the sheet draws
							// from the last texture declared.
							this.Texture=((XMLAttribute)node.Attribute[0]).Value;
							this.TextureDescription = new TextureDescription();

                            // Nearest filtering in both directions, so no texel is averaged with
                            // its neighbours when frames are scaled.
                            this.TextureDescription.MinFilter = Gl.GL_NEAREST;
                            this.TextureDescription.MagFilter = Gl.GL_NEAREST;

							state = TEXTURE_DESCRIPTION;
						}
						else if (node.Tag.CompareTo("spritesheet")==0)
						{
							if (node.Attribute==null || node.Attribute.Count==0)
							{
								LogManager.Instance.AddMessage(LogManager.LOG_ERROR, "Error in spritesheet description. Spritesheet name expected but not found in: "+filename+" @  line "+node.Line);
								return;
							}
					
							// Also accepted in any state; it resets the parser to SPRITES.
							this.Name=((XMLAttribute)node.Attribute[0]).Value;
							state = SPRITES;
						}
						else if (state==SPRITES)
						{
							if (node.Tag.CompareTo("sprite")==0)
							{
								if (node.Attribute==null || node.Attribute.Count==0)
								{
									LogManager.Instance.AddMessage(LogManager.LOG_ERROR, "Error in spritesheet description. Sprite name expected but not found in: "+filename+" @  line "+node.Line);
									return;
								}

								// The new sprite joins the sheet only when its closing tag
								// arrives.
								sprite = new Sprite(((XMLAttribute)node.Attribute[0]).Value);
								state  = SPRITE_START;
							}
							else
							{
								LogManager.Instance.AddMessage(LogManager.LOG_ERROR, "Error in spritesheet description. Sprite tag expected but not found in: "+filename+" @  line "+node.Line);
								return;
							}
						}
						else if (state == SPRITE_START)
						{
							if (node.Tag.CompareTo("animation")==0)
							{
								if (node.Attribute==null || node.Attribute.Count==0)
								{
									LogManager.Instance.AddMessage(LogManager.LOG_ERROR, "Error in spritesheet description. Animation name expected but not found in: "+filename+" @  line "+node.Line);
									return;
								}
							
								// The animation is added to the sprite only at its closing tag.
								animation = new SpriteAnimation(((XMLAttribute)node.Attribute[0]).Value);
								state = SPRITE_ANIM;
							}
							else
							{
								LogManager.Instance.AddMessage(LogManager.LOG_ERROR, "Error in spritesheet description. Texture/animation tag expected but not found in: "+filename+" @  line "+node.Line);
								return;
							}
						}
						else if (state==SPRITE_ANIM)
						{
							if (node.Tag.CompareTo("frame")==0)
							{
								// One new frame per frame element; its leaf tags fill it in while
								// the state is SPRITE_ATTR.
								frame = new SpriteFrame();
								state = SPRITE_ATTR;
							}
							else
							{
								LogManager.Instance.AddMessage(LogManager.LOG_ERROR, "Error in spritesheet description. Frame tag expected but not found in: "+filename+" @  line "+node.Line);
								return;
							}
						}
					}
					else if (node.Type == END_COMPOUND_CONTENT)
					{
						if (node.Tag.CompareTo("frame")==0)
						{
							// Back to SPRITE_ANIM so the next frame element is accepted.
							state--;
						
							// An animation whose name starts with gen_button is cut into nine
							// single-frame animations from this frame's rectangle: four 6x6
							// corners, four edges and the middle. Each is named after the
							// animation name minus its first 11 characters; for example,
							// gen_button_ok gives ok_topleft, ok_top, ok_middle and so on.
							if (animation.Name.StartsWith("gen_button"))
							{
								int minimum_width  = 6;
								int minimum_height = 6;

								// Example: X1=10, Y1=20, Width=40, Height=30 give maxx=50 and
								// maxy=50. topleft gets corners (10,20) and (16,26), topright
								// (44,20) and (50,26), left (10,26) and (16,44), middle (16,26)
								// and (44,44).
								int sx   = (int)frame.Width;
								int sy   = (int)frame.Height;

								int minx = frame.X1;
								int miny = frame.Y1;
								int maxx = frame.X1+sx;
								int maxy = frame.Y1+sy;
								// A name shorter than 11 characters, such as exactly gen_button,
								// makes Remove throw.
								string shortName = animation.Name.Remove(0, 11);
								// Reassigning animation means the gen_button animation itself is
								// never added: when its closing tag arrives, animation refers to
								// the _middle piece.
								animation = new SpriteAnimation(shortName+"_topleft");
								frame     = new SpriteFrame(0, minx, miny, minx+minimum_width, miny+minimum_height);
								animation.AddFrame(frame);
								sprite.AddAnimation(animation);

								animation = new SpriteAnimation(shortName+"_topright");
								frame     = new SpriteFrame(0, maxx-minimum_width, miny, maxx, miny+minimum_height);
								animation.AddFrame(frame);
								sprite.AddAnimation(animation);

								animation = new SpriteAnimation(shortName+"_bottomleft");
								frame     = new SpriteFrame(0, minx, maxy-minimum_height, minx+minimum_width, maxy);
								animation.AddFrame(frame);
								sprite.AddAnimation(animation);

								animation = new SpriteAnimation(shortName+"_bottomright");
								frame     = new SpriteFrame(0, maxx-minimum_width, maxy-minimum_height, maxx, maxy);
								animation.AddFrame(frame);
								sprite.AddAnimation(animation);

								animation = new SpriteAnimation(shortName+"_top");
								frame     = new SpriteFrame(0, minx+minimum_width, miny, maxx-minimum_width, miny+minimum_height);
								animation.AddFrame(frame);
								sprite.AddAnimation(animation);

								animation = new SpriteAnimation(shortName+"_bottom");
								frame     = new SpriteFrame(0, minx+minimum_width, maxy-minimum_height, maxx-minimum_width, maxy);
								animation.AddFrame(frame);
								sprite.AddAnimation(animation);

								animation = new SpriteAnimation(shortName+"_left");
								frame     = new SpriteFrame(0, minx, miny+minimum_height, minx+minimum_width, maxy-minimum_height);
								animation.AddFrame(frame);
								sprite.AddAnimation(animation);

								animation = new SpriteAnimation(shortName+"_right");
								frame     = new SpriteFrame(0, maxx-minimum_width, miny+minimum_height, maxx, maxy-minimum_height);
								animation.AddFrame(frame);
								sprite.AddAnimation(animation);

								animation = new SpriteAnimation(shortName+"_middle");
								frame     = new SpriteFrame(0, minx+minimum_width, miny+minimum_height, maxx-minimum_width, maxy-minimum_height);
								animation.AddFrame(frame);
								sprite.AddAnimation(animation);
							}
							else
							{
								// Ordinary animations simply collect their frames in file order.
								animation.AddFrame(frame);
							}

						}
						else if (node.Tag.CompareTo("animation")==0)
						{
							// Back to SPRITE_START, where another animation or a texture may
							// follow.
							state--;
							
							// The empty catch also covers the log line, so a closing animation tag
							// with no current animation or sprite passes without a message.
							try
							{
								if (animation!=null)
								{
									sprite.AddAnimation(animation);
								}

								LogManager.Instance.AddMessage(LogManager.LOG_MESSAGE, "Loaded animation: "+animation.Name+" ("+animation.FrameCount+" frames)");
							}
							catch (Exception) {}
						}
						else if (node.Tag.CompareTo("sprite")==0)
						{
							// Back to SPRITES for the next sprite; AddSprite replaces any earlier
							// sprite of the same name.
							state--;
							
							if (sprite!=null)
							{
								this.AddSprite(sprite);
							}

							LogManager.Instance.AddMessage(LogManager.LOG_MESSAGE, "Loaded sprite: "+sprite.Name+" ("+sprite.AnimationCount+" animations)");
						}
						else if (node.Tag.CompareTo("texture")==0)
						{
							// Texture elements always return to SPRITE_START, whichever state they
							// were opened from.
							state = SPRITE_START;
							// The texture is registered only here, after its transparent colour
							// has been read into description.
							TextureManager.Instance.AddTexture(this.texture, description);

							LogManager.Instance.AddMessage(LogManager.LOG_MESSAGE, "Loaded texture: "+this.texture);

							// Prints the GL texture id only when IDPtr is set.
							if (TextureManager.Instance.GetTexture(this.texture).IDPtr != null)
							{
								Main.GameInstance.NOPLn("TEXTURE: ["+this.texture+"] = "+TextureManager.Instance.GetTexture(this.texture).ID);
							}
						}
					}

					node = parser.NextNode;
				}
			}
		}

		/// <summary>
		/// Returns the live dictionary, so callers can change the sheet's contents through it.
		/// </summary>
		public Dictionary<string, Sprite>  Sprites { get { return this.spriteList; } }

		/// <summary>
		/// Adds or replaces by name, so the later of two sprites with one name wins.
		/// </summary>
		public void AddSprite(Sprite sprite)
		{
			if (this.spriteList.ContainsKey(sprite.Name)==false)
			{
				this.spriteList.Add(sprite.Name, sprite);
			}
			else
			{
				this.spriteList[sprite.Name]=sprite;
			}
		}

		/// <summary>
		/// Removes whatever sprite is stored under this sprite's name, even a different object;
		/// unknown names are ignored.
		/// </summary>
		public void RemoveSprite(Sprite sprite)
		{
			if (this.spriteList.ContainsKey(sprite.Name))
			{
				this.spriteList.Remove(sprite.Name);
			}
		}

		public void ClearSprites() { this.spriteList.Clear(); }

		#endregion

		/// <summary>
		/// Places each texture's full size at the given position and tests the two rectangles; per
		/// Rectangle.IntersectsWith, rectangles that only share an edge do not overlap. Whole
		/// texture sizes are used, not frame rectangles.
		/// </summary>
		public static bool Collide(int x1, int y1, int x2, int y2, string texture1, string texture2)
		{
			Texture  t = TextureManager.Instance.GetTexture(texture1);
			Texture  s = TextureManager.Instance.GetTexture(texture2);

			int  w1 = t.Width;
			int  h1 = t.Height;

			int  w2 = s.Width;
			int  h2 = s.Height;
	
			System.Drawing.Rectangle  a = new System.Drawing.Rectangle(x1, y1, w1, h1);
			System.Drawing.Rectangle  b = new System.Drawing.Rectangle(x2, y2, w2, h2);

			if (a.IntersectsWith(b)==false) return false;

			a.Intersect(b);

			for (int i=a.Y; i<a.Y+a.Height; i++)
			{
				for (int j=a.X; j<a.X+a.Width; j++)
				{

				}
			}

			return true;
		}

		/// <summary>
		/// Binds this sheet's texture and turns on alpha testing; pair every call with Undo, which
		/// turns both off again.
		/// </summary>
		public void Apply()
		{
			Gl.glEnable(Gl.GL_TEXTURE_2D);
			Gl.glBindTexture(Gl.GL_TEXTURE_2D, TextureManager.Instance.GetTexture(this.texture).ID);

			Gl.glEnable(Gl.GL_ALPHA_TEST);						// turn on alpha testing
			// Texels with alpha exactly 0 are discarded, so fully transparent areas write neither
			// colour nor depth.
			Gl.glAlphaFunc(Gl.GL_GREATER, 0.0f);				// set alpha test for pixels in texture with alpha greater than 0.0
		}

		/// <summary>
		/// Leaves the texture bound and resets nothing else. Blend state and colour changed by a
		/// caller must be restored separately, as the alpha blit methods do.
		/// </summary>
		public void Undo()
		{
			//--- turn off alpha/texture mapping...
			Gl.glDisable(Gl.GL_ALPHA_TEST);								// turn off alpha testing
			Gl.glDisable(Gl.GL_TEXTURE_2D);
		}
		
		/// <summary>
		/// Binds the texture once for a run of the Cache blits, without alpha testing; close the
		/// run with EndCache.
		/// </summary>
		public void BeginCache()
		{
			Gl.glEnable(Gl.GL_TEXTURE_2D);

			Texture  texture = TextureManager.Instance.GetTexture(this.texture);

			Gl.glBindTexture(Gl.GL_TEXTURE_2D, texture.ID);
		}

		public void EndCache()
		{
			Gl.glDisable(Gl.GL_TEXTURE_2D);
		}


		/// <summary>
		/// Draws without touching GL state, so it relies on BeginCache having bound this sheet's
		/// texture. An unknown sprite name throws KeyNotFoundException from the dictionary.
		/// </summary>
		public void BlitSprite2DCache(string name, string animation, int frame, float x, float y)
		{
			Texture  texture = TextureManager.Instance.GetTexture(this.texture);

			this.spriteList[name].Animations[animation].Frames[frame].BlitSprite2D(x, y, texture.Width, texture.Height);
		}

		/// <summary>
		/// Same as BlitSprite2DCache, but through the frame's BlitSprite3D.
		/// </summary>
		public void BlitSprite3DCache(string name, string animation, int frame, float x, float y)
		{
			Texture  texture = TextureManager.Instance.GetTexture(this.texture);

			this.spriteList[name].Animations[animation].Frames[frame].BlitSprite3D(x, y, texture.Width, texture.Height);
		}
        //--- 2D blitting

        public void BlitSprite2D(string name, string animation, int frame, float x, float y)
        {
            // A self-contained draw: Apply binds and alpha-tests, the frame is drawn at x,y, then
            // Undo. Most methods below follow this pattern and differ only in the frame method
            // called and the GL state set around it.
            Texture texture = TextureManager.Instance.GetTexture(this.texture);

            this.Apply();
            this.spriteList[name].Animations[animation].Frames[frame].BlitSprite2D(x, y, texture.Width, texture.Height);
            this.Undo();
        }

        /// <summary>
        /// The camera goes straight to the frame's perspective blit.
        /// </summary>
        public void BlitSprite2DPerspective(string name, string animation, int frame, float x, float y, Camera2D camera)
        {
            Texture texture = TextureManager.Instance.GetTexture(this.texture);

            this.Apply();
            this.spriteList[name].Animations[animation].Frames[frame].BlitSprite2DPerspective(x, y, texture.Width, texture.Height, camera);
            this.Undo();
        }

        /// <summary>
        /// a is the colour alpha, blended with reversed factors: source times one minus alpha plus
        /// destination times alpha. With the default modulate texture environment, an opaque texel
        /// drawn at a=0.25 gives 0.75 sprite and 0.25 background, so a lower a makes the sprite
        /// more visible.
        /// </summary>
        public void BlitSprite2DAlpha(string name, string animation, int frame, float x, float y, float a)
        {
            Texture texture = TextureManager.Instance.GetTexture(this.texture);

            this.Apply();
            Gl.glColor4f(1, 1, 1, a);
            Gl.glEnable(Gl.GL_BLEND);
            Gl.glBlendFunc(Gl.GL_ONE_MINUS_SRC_ALPHA, Gl.GL_SRC_ALPHA);

            this.spriteList[name].Animations[animation].Frames[frame].BlitSprite2D(x, y, texture.Width, texture.Height);

            // Undo first, then blending off and the colour back to white, so later draws are
            // neither tinted nor blended.
            this.Undo();
            Gl.glDisable(Gl.GL_BLEND);
            Gl.glColor4f(1, 1, 1, 1);
           
        }

        /// <summary>
        /// 3D counterpart of BlitSprite2DAlpha, with the same reversed blend factors and the same
        /// state reset afterwards.
        /// </summary>
        public void BlitSprite3DAlpha(string name, string animation, int frame, float x, float y, float a)
        {
            Texture texture = TextureManager.Instance.GetTexture(this.texture);

            this.Apply();
            Gl.glColor4f(1, 1, 1, a);
            Gl.glEnable(Gl.GL_BLEND);
            Gl.glBlendFunc(Gl.GL_ONE_MINUS_SRC_ALPHA, Gl.GL_SRC_ALPHA);

            this.spriteList[name].Animations[animation].Frames[frame].BlitSprite3D(x, y, texture.Width, texture.Height);

            this.Undo();
            Gl.glDisable(Gl.GL_BLEND);
            Gl.glColor4f(1, 1, 1, 1);

        }

        /// <summary>
        /// Same blend setup as BlitSprite2DAlpha, with the colour alpha fixed at 1, so only the
        /// texels' own alpha weights the mix.
        /// </summary>
        public void BlitSprite2DAlpha3(string name, string animation, int frame, float x, float y)
        {
            Texture texture = TextureManager.Instance.GetTexture(this.texture);

            this.Apply();
            Gl.glColor4f(1, 1, 1, 1);
            Gl.glEnable(Gl.GL_BLEND);
            Gl.glBlendFunc(Gl.GL_ONE_MINUS_SRC_ALPHA, Gl.GL_SRC_ALPHA);

            this.spriteList[name].Animations[animation].Frames[frame].BlitSprite2D(x, y, texture.Width, texture.Height);

            this.Undo();
            Gl.glDisable(Gl.GL_BLEND);
            Gl.glColor4f(1, 1, 1, 1);

        }

        /// <summary>
        /// Standard blending, source times alpha plus destination times one minus alpha: a=1 draws
        /// fully and a=0 leaves the background, the opposite sense of BlitSprite2DAlpha.
        /// </summary>
        public void BlitSprite2DAlpha2(string name, string animation, int frame, float x, float y, float a)
        {
            Texture texture = TextureManager.Instance.GetTexture(this.texture);

            this.Apply();
            Gl.glColor4f(1, 1, 1, a);
            Gl.glEnable(Gl.GL_BLEND);
            Gl.glBlendFunc(Gl.GL_SRC_ALPHA, Gl.GL_ONE_MINUS_SRC_ALPHA);

            this.spriteList[name].Animations[animation].Frames[frame].BlitSprite2D(x, y, texture.Width, texture.Height);

            this.Undo();
            Gl.glDisable(Gl.GL_BLEND);
            Gl.glColor4f(1, 1, 1, 1);

        }

        /// <summary>
        /// Enables blending without setting a blend function, so it uses whichever function is
        /// current, such as one left by an earlier alpha blit. The same holds for the rotate,
        /// flip-horizontal and perspective alpha variants below.
        /// </summary>
        public void BlitSprite2DAlphaPerspective(string name, string animation, int frame, float x, float y, float a, Camera2D camera)
        {
            Texture texture = TextureManager.Instance.GetTexture(this.texture);

            this.Apply();
            Gl.glColor4f(1, 1, 1, a);
            Gl.glEnable(Gl.GL_BLEND);

            this.spriteList[name].Animations[animation].Frames[frame].BlitSprite2DPerspective(x, y, texture.Width, texture.Height, camera);

            this.Undo();
            Gl.glDisable(Gl.GL_BLEND);
            Gl.glColor4f(1, 1, 1, 1);
        }

        /// <summary>
        /// The a argument goes to the frame's rotate blit as its rotation; its units are decided
        /// there.
        /// </summary>
        public void BlitSprite2DRotate(string name, string animation, int frame, float x, float y, float a)
        {
            Texture texture = TextureManager.Instance.GetTexture(this.texture);

            this.Apply();
            this.spriteList[name].Animations[animation].Frames[frame].BlitSprite2DRotate(x, y, texture.Width, texture.Height, a);
            this.Undo();
        }

        /// <summary>
        /// Here a is the rotation and a2 the colour alpha; blending uses the current blend
        /// function.
        /// </summary>
        public void BlitSprite2DRotateAlpha(string name, string animation, int frame, float x, float y, float a, float a2)
        {
            Texture texture = TextureManager.Instance.GetTexture(this.texture);

            this.Apply();
            Gl.glColor4f(1, 1, 1, a2);
            Gl.glEnable(Gl.GL_BLEND);
            this.spriteList[name].Animations[animation].Frames[frame].BlitSprite2DRotate(x, y, texture.Width, texture.Height, a);
            this.Undo();
            Gl.glDisable(Gl.GL_BLEND);
            Gl.glColor4f(1, 1, 1, 1);
        }

        /// <summary>
        /// Rotation a comes before the target width and height, and the texture size before both,
        /// in the frame call.
        /// </summary>
        public void BlitSprite2DRotateScale(string name, string animation, int frame, float x, float y, float a, float w, float h)
        {
            Texture texture = TextureManager.Instance.GetTexture(this.texture);

            this.Apply();
            this.spriteList[name].Animations[animation].Frames[frame].BlitSprite2DRotateScale(x, y, texture.Width, texture.Height, a, w, h);
            this.Undo();
        }

        /// <summary>
        /// Unlike most blits, it draws nothing for an unknown or empty animation, and it clamps the
        /// frame index: with 3 frames, 7 becomes 2 and -1 becomes 0. The sprite name is still
        /// looked up unchecked. Depth testing is on only for this draw.
        /// </summary>
        public void BlitSprite2DShadow(string name, string animation, int frame, float x, float y, float lx, float ly, float lz)
        {
            Texture texture = TextureManager.Instance.GetTexture(this.texture);

            if (this.spriteList[name].Animations.ContainsKey(animation))
            {
                if (this.spriteList[name].Animations[animation].Frames.Count > 0)
                {
                    if (frame < 0) frame = 0;
                    if (frame > this.spriteList[name].Animations[animation].Frames.Count - 1) frame = this.spriteList[name].Animations[animation].Frames.Count - 1;

                    this.Apply();
                    Gl.glEnable(Gl.GL_DEPTH_TEST);
                    this.spriteList[name].Animations[animation].Frames[frame].BlitSprite2DShadow(x, y, texture.Width, texture.Height, lx, ly, lz, false);
                    Gl.glDisable(Gl.GL_DEPTH_TEST);
                    this.Undo();
                }
            }
        }

        /// <summary>
        /// Same frame shadow call as BlitSprite2DShadow, but without the animation check, the frame
        /// clamping or the depth test.
        /// </summary>
        public void BlitSprite2DShadowNoOffset(string name, string animation, int frame, float x, float y, float lx, float ly, float lz)
        {
            Texture texture = TextureManager.Instance.GetTexture(this.texture);

            this.Apply();
            this.spriteList[name].Animations[animation].Frames[frame].BlitSprite2DShadow(x, y, texture.Width, texture.Height, lx, ly, lz, false);
            this.Undo();
        }

        /// <summary>
        /// Depth-tested like BlitSprite2DShadow, with the new width nw and height nh, but without
        /// index checks.
        /// </summary>
        public void BlitSprite2DShadowNoOffsetScale(string name, string animation, int frame, float x, float y, float lx, float ly, float lz, float nw, float nh)
        {
            Texture texture = TextureManager.Instance.GetTexture(this.texture);

            this.Apply();
            Gl.glEnable(Gl.GL_DEPTH_TEST);
            this.spriteList[name].Animations[animation].Frames[frame].BlitSpriteScale2DShadow(x, y, texture.Width, texture.Height, nw, nh, lx, ly, lz, false);
            Gl.glDisable(Gl.GL_DEPTH_TEST);
            this.Undo();
        }

        /// <summary>
        /// Passes true as the last flag where BlitSprite2DShadow and the NoOffset variants pass
        /// false; depth testing is left as the caller set it.
        /// </summary>
        public void BlitSpriteScale2DShadow(string name, string animation, int frame, float x, float y, float w, float h, float lx, float ly, float lz)
        {
            Texture texture = TextureManager.Instance.GetTexture(this.texture);

            this.Apply();
            this.spriteList[name].Animations[animation].Frames[frame].BlitSpriteScale2DShadow(x, y, texture.Width, texture.Height, w, h, lx, ly, lz, true);
            this.Undo();
        }

        public void BlitSpriteScale2DRotateShadow(string name, string animation, int frame, float x, float y, float w, float h, float lx, float ly, float lz, float a)
        {
            Texture texture = TextureManager.Instance.GetTexture(this.texture);

            this.Apply();
            this.spriteList[name].Animations[animation].Frames[frame].BlitSpriteScale2DRotateShadow(x, y, texture.Width, texture.Height, w, h, lx, ly, lz, true, a);
            this.Undo();
        }

        /// <summary>
        /// Checks and clamps like BlitSprite2DShadow, then draws through the frame's flipped shadow
        /// method with the flag set to true.
        /// </summary>
        public void BlitSprite2DShadowFlip(string name, string animation, int frame, float x, float y, float lx, float ly, float lz)
        {
            Texture texture = TextureManager.Instance.GetTexture(this.texture);

            if (this.spriteList[name].Animations.ContainsKey(animation))
            {
                if (this.spriteList[name].Animations[animation].Frames.Count > 0)
                {
                    if (frame < 0) frame = 0;
                    if (frame > this.spriteList[name].Animations[animation].Frames.Count - 1) frame = this.spriteList[name].Animations[animation].Frames.Count - 1;

                    this.Apply();
                    Gl.glEnable(Gl.GL_DEPTH_TEST);
                    this.spriteList[name].Animations[animation].Frames[frame].BlitSprite2DShadowFlip(x, y, texture.Width, texture.Height, lx, ly, lz, true);
                    Gl.glDisable(Gl.GL_DEPTH_TEST);
                    this.Undo();
                }
            }
        }

        /// <summary>
        /// No index checks or depth test, unlike BlitSprite2DShadowFlip.
        /// </summary>
        public void BlitSpriteScale2DShadowFlip(string name, string animation, int frame, float x, float y, float w, float h, float lx, float ly, float lz)
        {
            Texture texture = TextureManager.Instance.GetTexture(this.texture);

            this.Apply();
            this.spriteList[name].Animations[animation].Frames[frame].BlitSpriteScale2DShadowFlip(x, y, texture.Width, texture.Height, w, h, lx, ly, lz);
            this.Undo();
        }

        /// <summary>
        /// Mirrored draw through the frame's horizontal-flip blit.
        /// </summary>
        public void BlitSprite2DFlipHoriz(string name, string animation, int frame, float x, float y)
        {
            Texture texture = TextureManager.Instance.GetTexture(this.texture);

            this.Apply();
            this.spriteList[name].Animations[animation].Frames[frame].BlitSprite2DFlipHoriz(x, y, texture.Width, texture.Height);
            this.Undo();
        }

        public void BlitSprite2DFlipHorizScale(string name, string animation, int frame, float x, float y, float w, float h)
        {
            Texture texture = TextureManager.Instance.GetTexture(this.texture);

            this.Apply();
            this.spriteList[name].Animations[animation].Frames[frame].BlitSprite2DFlipHorizScale(x, y, texture.Width, texture.Height, w, h);
            this.Undo();
        }

        public void BlitSprite2DFlipHorizScalePerspective(string name, string animation, int frame, float x, float y, float w, float h, Camera2D camera)
        {
            Texture texture = TextureManager.Instance.GetTexture(this.texture);

            this.Apply();
            this.spriteList[name].Animations[animation].Frames[frame].BlitSprite2DFlipHorizScalePerspective(x, y, texture.Width, texture.Height, w, h, camera);
            this.Undo();
        }

        /// <summary>
        /// Colour alpha a with blending on, using the current blend function, like
        /// BlitSprite2DAlphaPerspective.
        /// </summary>
        public void BlitSprite2DAlphaFlipHoriz(string name, string animation, int frame, float x, float y, float a)
        {
            Texture texture = TextureManager.Instance.GetTexture(this.texture);

            this.Apply();
            Gl.glColor4f(1, 1, 1, a);
            Gl.glEnable(Gl.GL_BLEND);
            this.spriteList[name].Animations[animation].Frames[frame].BlitSprite2DFlipHoriz(x, y, texture.Width, texture.Height);
            this.Undo();
            Gl.glDisable(Gl.GL_BLEND);
            Gl.glColor4f(1, 1, 1, 1);
        }

        public void BlitSprite2DAlphaFlipHorizScale(string name, string animation, int frame, float x, float y, float a, float w, float h)
        {
            Texture texture = TextureManager.Instance.GetTexture(this.texture);

            this.Apply();
            Gl.glColor4f(1, 1, 1, a);
            Gl.glEnable(Gl.GL_BLEND);
            this.spriteList[name].Animations[animation].Frames[frame].BlitSprite2DFlipHorizScale(x, y, texture.Width, texture.Height, w, h);
            this.Undo();
            Gl.glDisable(Gl.GL_BLEND);
            Gl.glColor4f(1, 1, 1, 1);
        }

        public void BlitSprite2DAlphaFlipHorizScalePerspective(string name, string animation, int frame, float x, float y, float a, float w, float h, Camera2D camera)
        {
            Texture texture = TextureManager.Instance.GetTexture(this.texture);

            this.Apply();
            Gl.glColor4f(1, 1, 1, a);
            Gl.glEnable(Gl.GL_BLEND);
            this.spriteList[name].Animations[animation].Frames[frame].BlitSprite2DFlipHorizScalePerspective(x, y, texture.Width, texture.Height, w, h, camera);
            this.Undo();
            Gl.glDisable(Gl.GL_BLEND);
            Gl.glColor4f(1, 1, 1, 1);
        }

        /// <summary>
        /// Reversed blend factors as in BlitSprite2DAlpha. For BlitSpriteScale2D the target w and h
        /// come before the texture size, unlike the shadow and flip calls.
        /// </summary>
        public void BlitSprite2DAlphaScale(string name, string animation, int frame, float x, float y, float a, float w, float h)
        {
            Texture texture = TextureManager.Instance.GetTexture(this.texture);

            this.Apply();
            Gl.glColor4f(1, 1, 1, a);
            Gl.glEnable(Gl.GL_BLEND);
            Gl.glBlendFunc(Gl.GL_ONE_MINUS_SRC_ALPHA, Gl.GL_SRC_ALPHA);

            this.spriteList[name].Animations[animation].Frames[frame].BlitSpriteScale2D(x, y, w, h, texture.Width, texture.Height);
            
            this.Undo();
            Gl.glDisable(Gl.GL_BLEND);
            Gl.glColor4f(1, 1, 1, 1);
        }

        /// <summary>
        /// Standard blend factors, as in BlitSprite2DAlpha2, so a=1 is drawn fully.
        /// </summary>
        public void BlitSprite2DAlphaScale2(string name, string animation, int frame, float x, float y, float a, float w, float h)
        {
            Texture texture = TextureManager.Instance.GetTexture(this.texture);

            this.Apply();
            Gl.glColor4f(1, 1, 1, a);
            Gl.glEnable(Gl.GL_BLEND);
            Gl.glBlendFunc(Gl.GL_SRC_ALPHA, Gl.GL_ONE_MINUS_SRC_ALPHA);

            this.spriteList[name].Animations[animation].Frames[frame].BlitSpriteScale2D(x, y, w, h, texture.Width, texture.Height);

            this.Undo();
            Gl.glDisable(Gl.GL_BLEND);
            Gl.glColor4f(1, 1, 1, 1);
        }

        /// <summary>
        /// Sets only the colour alpha, with no Apply, Undo or blend changes. The caller must have
        /// bound the texture, for example with BeginCache, and set blending; the colour is reset to
        /// white afterwards.
        /// </summary>
        public void _BlitSprite2DAlphaScale(string name, string animation, int frame, float x, float y, float a, float w, float h)
        {
            Texture texture = TextureManager.Instance.GetTexture(this.texture);

            Gl.glColor4f(1, 1, 1, a);
            this.spriteList[name].Animations[animation].Frames[frame].BlitSpriteScale2D(x, y, w, h, texture.Width, texture.Height);
            Gl.glColor4f(1, 1, 1, 1);
        }

        /// <summary>
        /// Same as _BlitSprite2DAlphaScale, but through the frame's immediate scale call.
        /// </summary>
        public void _BlitSprite2DAlphaScaleImmediate(string name, string animation, int frame, float x, float y, float a, float w, float h)
        {
            Texture texture = TextureManager.Instance.GetTexture(this.texture);

            Gl.glColor4f(1, 1, 1, a);
            this.spriteList[name].Animations[animation].Frames[frame].BlitSpriteScale2DImmediate(x, y, w, h, texture.Width, texture.Height);
            Gl.glColor4f(1, 1, 1, 1);
        }

        /// <summary>
        /// Perspective scale draw with colour alpha a and the current blend function.
        /// </summary>
        public void BlitSprite2DAlphaScalePerspective(string name, string animation, int frame, float x, float y, float a, float w, float h, Camera2D camera)
        {
            Texture texture = TextureManager.Instance.GetTexture(this.texture);

            this.Apply();
            Gl.glColor4f(1, 1, 1, a);
            Gl.glEnable(Gl.GL_BLEND);

            this.spriteList[name].Animations[animation].Frames[frame].BlitSpriteScale2DPerspective(x, y, w, h, texture.Width, texture.Height, camera);

            this.Undo();
            Gl.glDisable(Gl.GL_BLEND);
            Gl.glColor4f(1, 1, 1, 1);
        }

        /// <summary>
        /// Scaled draw to w by h, with the texture size passed after them.
        /// </summary>
        public void BlitSpriteScale2D(string name, string animation, int frame, float x, float y, float w, float h)
        {
            Texture texture = TextureManager.Instance.GetTexture(this.texture);

            this.Apply();

            this.spriteList[name].Animations[animation].Frames[frame].BlitSpriteScale2D(x, y, w, h, texture.Width, texture.Height);
            
            this.Undo();
        }

        public void BlitSpriteScale2DPerspective(string name, string animation, int frame, float x, float y, float w, float h, Camera2D camera)
        {
            Texture texture = TextureManager.Instance.GetTexture(this.texture);

            this.Apply();

            this.spriteList[name].Animations[animation].Frames[frame].BlitSpriteScale2DPerspective(x, y, w, h, texture.Width, texture.Height, camera);

            this.Undo();
        }

        /// <summary>
        /// The colour c goes to the frame's colour blit; this method does not reset the GL colour
        /// afterwards.
        /// </summary>
        public void BlitSpriteColour2D(string name, string animation, int frame, float x, float y, Colour c)
        {
            Texture texture = TextureManager.Instance.GetTexture(this.texture);

            this.Apply();

            this.spriteList[name].Animations[animation].Frames[frame].BlitSpriteColour2D(x, y, texture.Width, texture.Height, c);

            this.Undo();
        }
    }
}
