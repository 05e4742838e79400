/*
 * Runs a full-screen field-placement editor drawn as an elliptical map of the ground. On it
 * fielders can be dragged, loaded from or saved to a list of named layouts in a data file, and
 * committed to the current innings. ProcessInput builds the button row on its first call, loads
 * the layout file once, and handles name typing, button clicks and fielder dragging. ProcessVisual
 * draws the map and, each frame, pushes fielders back inside the leg-side, ring and boundary
 * limits. The two methods share hilight and topLeft: ProcessVisual sets them when the cursor rests
 * on a marker, and ProcessInput reads them to drag that fielder.
 */
using Cricket.Main.GameObject;
using Cricket.Utility.Maths;
using Resources.Fonts;
using Resources.Sprites;
using System;
using System.Collections.Generic;
using Tao.OpenGl;
using Utility.Graphics;
using Utility.Input;

namespace Cricket.Main
{
	/// <summary>
	/// The state removes itself from the parent's state stack on OK or CANCEL, after starting a
	/// fade-out. While another state sits on top of the stack, it only draws the loader.
	/// </summary>
	public class GameStateFieldEditor : GameStateMenu
	{
		/// <summary>
		/// Button list rebuilt by CreateMenu. Entries 0 and 1 are the previous and next arrows, and
		/// ProcessInput relies on that order when it sets their Disabled flags.
		/// </summary>
		private List<MenuOption> option = new List<MenuOption>();

		/// <summary>
		/// Set until the first ProcessInput call, which resets the fielders and reloads the layout
		/// file once.
		/// </summary>
		private bool first = true;

		/// <summary>
		/// Angle in degrees, 0 to 360, of the fielder under the cursor or being dragged; written by
		/// both methods.
		/// </summary>
		private float angle = -1f;

		/// <summary>
		/// Radius of that fielder as a fraction of the boundary, clamped to 0.975 while dragging.
		/// </summary>
		private float dist = -1f;

		/// <summary>
		/// -1 when nothing is under the cursor, 0 for the wicket keeper, and 1 + i for fielder i.
		/// ProcessVisual sets it on hover while the button is up, and ProcessInput clears it when
		/// the button is released.
		/// </summary>
		private int hilight;

		/// <summary>
		/// Name shown in the box at the top. It becomes CUSTOM whenever the fielders no longer
		/// match a loaded layout, and it is the name SAVE looks up.
		/// </summary>
		private string n = "";

		private string oldN = "";

		private int error = -1;

		private Colour c = new Colour(0.05f, 0.25f, 0.05f, 0.25f);

		/// <summary>
		/// Fill colour of the inner ring ellipse drawn by ProcessVisual.
		/// </summary>
		private Colour c2 = new Colour(0.05f, 0.35f, 0.05f, 0.25f);

		/// <summary>
		/// Index of the loaded layout, or -1 when the shown field is custom. Several paths test it
		/// to decide whether a layout entry may be overwritten or renamed.
		/// </summary>
		private int fidx = -1;

		/// <summary>
		/// Screen point of the hovered fielder marker's base, saved while the button is up so that
		/// a drag keeps the offset between the grab point and the marker.
		/// </summary>
		private Vector2D topLeft = new Vector2D();

		/// <summary>
		/// ProcessVisual starts a fade-in on the first frame it sees this set, then clears it.
		/// </summary>
		public bool faded = true;

		/// <summary>
		/// True while the name box takes keystrokes. All buttons are disabled and the rest of
		/// ProcessInput is skipped until a non-empty name is confirmed.
		/// </summary>
		private bool edit;

		/// <summary>
		/// Pitch centre in world coordinates, rebuilt at the start of each ProcessInput call. It is
		/// the origin of the polar form used when layouts are saved, and of the keeper marker.
		/// </summary>
		private Vector3D pp;

		/// <summary>
		/// Mouse position at the first frame of a drag; null while the button is up.
		/// </summary>
		private Vector2D click;

		/// <summary>
		/// Toggled by the DETAIL button; when set, ProcessVisual draws the facing batsman's scoring
		/// shots.
		/// </summary>
		private bool showScores;

		/// <summary>
		/// Returns the absolute angular gap between two angles in radians, wrapped into 0..π. For
		/// a1 = 3 and a2 = -3, the raw gap 6 becomes 6 - 2π ≈ -0.28, returned as 0.28.
		/// </summary>
		public float Diff(float a1, float a2)
		{
			float diff = Math.Abs(a1 - a2);
			while (diff < -(float)Math.PI)
			{
				diff += (float)Math.PI * 2f;
			}
			while (diff > (float)Math.PI)
			{
				diff -= (float)Math.PI * 2f;
			}
			return Math.Abs(diff);
		}

		/// <summary>
		/// Setting ao makes the first ProcessInput call build the buttons. The name starts as
		/// CUSTOM with no layout selected.
		/// </summary>
		public GameStateFieldEditor()
		{
			hilight = -1;
			base.ao = true;
			n = "CUSTOM";
			oldN = "CUSTOM";
			fidx = -1;
		}

		/// <summary>
		/// Mirrors every fielder across the pitch's long centre line x = Pitch.X + PITCH_WIDTH / 2
		/// and records the result as its OriginalPosition. With the centre line at 10, a fielder at
		/// x = 4 (offset 6) moves to 16; calling it twice puts fielders back where they started.
		/// </summary>
		private void FixField()
		{
			for (int i = 0; i < parent.Fielders; i++)
			{
				float offset = Pitch.Instance.Position.X + PitchDescription.PITCH_WIDTH / 2 - parent.Fielder[i].Position.X;
				parent.Fielder[i].Position.X = Pitch.Instance.Position.X + PitchDescription.PITCH_WIDTH / 2 + offset;
				parent.Fielder[i].OriginalPosition = parent.Fielder[i].Position.Copy();
			}
		}

		/// <summary>
		/// Rebuilds every button so labels follow the current mode and DETAIL setting. The last
		/// constructor argument is the option index that ProcessInput matches in its switch, not
		/// the list position.
		/// </summary>
		private void CreateMenu()
		{
			option = new List<MenuOption>();
			// The arrow buttons keep their own coordinates beside the name box; only entries from
			// 2 on are laid out by the loop at the end.
			option.Add(new MenuOptionImage(OptionsManager.Instance.Width / 2 - 135, 5, OptionsManager.Instance.Width / 2 - 105, 35, 0, FieldSettingManager.Instance.Index == 0, "gui", "gui", "prev"));
			option.Add(new MenuOptionImage(OptionsManager.Instance.Width / 2 + 105, 5, OptionsManager.Instance.Width / 2 + 135, 35, 1, FieldSettingManager.Instance.Index == FieldSettingManager.Instance.List.Count - 1, "gui", "gui", "next"));
			string text = "";
			// The mode button label follows CloneField; any value other than 0, 1 or 2 leaves it
			// blank.
			if (parent.InningStatistics[parent.InningNumber].CloneField == 0)
			{
				text = "ADVANCED";
			}
			else if (parent.InningStatistics[parent.InningNumber].CloneField == 1)
			{
				text = "SIMPLE";
			}
			else if (parent.InningStatistics[parent.InningNumber].CloneField == 2)
			{
				text = "INTERM";
			}
			// These text buttons all get the same placeholder box. The loop below replaces x1 and
			// x2, so only their vertical position from here is kept.
			option.Add(new MenuOption(OptionsManager.Instance.Width / 2 + 38, OptionsManager.Instance.Height - 35, OptionsManager.Instance.Width / 2 + 88, OptionsManager.Instance.Height - 5, text, 10));
			option.Add(new MenuOption(OptionsManager.Instance.Width / 2 + 38, OptionsManager.Instance.Height - 35, OptionsManager.Instance.Width / 2 + 88, OptionsManager.Instance.Height - 5, "AUTO", 9));
			option.Add(new MenuOption(OptionsManager.Instance.Width / 2 + 38, OptionsManager.Instance.Height - 35, OptionsManager.Instance.Width / 2 + 88, OptionsManager.Instance.Height - 5, "OK", 3));
			option.Add(new MenuOption(OptionsManager.Instance.Width / 2 + 38, OptionsManager.Instance.Height - 35, OptionsManager.Instance.Width / 2 + 88, OptionsManager.Instance.Height - 5, "CANCEL", 6));
			option.Add(new MenuOption(OptionsManager.Instance.Width / 2 + 38, OptionsManager.Instance.Height - 35, OptionsManager.Instance.Width / 2 + 88, OptionsManager.Instance.Height - 5, "UNDO", 7));
			option.Add(new MenuOption(OptionsManager.Instance.Width / 2 - 17, OptionsManager.Instance.Height - 35, OptionsManager.Instance.Width / 2 + 33, OptionsManager.Instance.Height - 5, "SAVE", 2));
			option.Add(new MenuOption(OptionsManager.Instance.Width / 2 - 52, OptionsManager.Instance.Height - 35, OptionsManager.Instance.Width / 2 - 2, OptionsManager.Instance.Height - 5, "ERASE", 5));
			option.Add(new MenuOption(OptionsManager.Instance.Width / 2 - 52, OptionsManager.Instance.Height - 35, OptionsManager.Instance.Width / 2 - 2, OptionsManager.Instance.Height - 5, (!showScores) ? "NO DETAIL" : "DETAIL", 8));
			// The row is 70-pixel buttons 5 pixels apart, centred on the screen. With eight text
			// buttons, rowWidth = 7 * 75 + 70 = 595, so on an 800-pixel screen the first starts at
			// 400 - 297 = 103 and the last ends at 698.
			int rowWidth = (option.Count - 3) * 75 + 70;
			int left = OpenGL.Width / 2 - rowWidth / 2;
			for (int i = 2; i < option.Count; i++)
			{
				option[i].x1 = left;
				option[i].x2 = left + 70;
				left += 75;
			}
		}

		/// <summary>
		/// Each call works in stages: name editing, which returns early; first-call loading; hover
		/// detection; a click dispatched by option index; and dragging of the highlighted fielder.
		/// OK and CANCEL return after removing the state, and UNDO returns before the drag stage.
		/// </summary>
		public override void ProcessInput(float ms)
		{
			if (base.ao)
			{
				base.ao = false;
				CreateMenu();
			}
			// Rebuilt every call, because the drag code below shifts pp temporarily and the switch
			// cases measure fielders from it.
			pp = Pitch.Instance.Position.Copy();
			pp.X += PitchDescription.PITCH_WIDTH / 2;
			pp.Y += PitchDescription.PITCH_LENGTH / 2;
			// The arrows are disabled at each end of the layout list and every other button is
			// re-enabled; edit mode then disables them all.
			option[0].Disabled = (FieldSettingManager.Instance.Index == 0);
			option[1].Disabled = (FieldSettingManager.Instance.Index == FieldSettingManager.Instance.List.Count - 1);
			for (int i = 2; i < option.Count; i++)
			{
				option[i].Disabled = false;
			}
			if (edit)
			{
				hilight = -1;
				for (int j = 0; j < option.Count; j++)
				{
					option[j].Disabled = true;
				}
				// Key 13 confirms a non-empty name. It renames the selected layout only when one
				// is loaded, and only in memory until SAVE writes the file.
				if (SDL.Key(13) && n.Length > 0)
				{
					if (fidx != -1)
					{
						FieldSettingManager.Instance.List[FieldSettingManager.Instance.Index].Name = n;
					}
					edit = false;
					// Updates are pumped until the key is let go, so one press gives one action
					// instead of repeating every frame.
					while (SDL.KeyPressed)
					{
						SDL.Update();
					}
				}
				else if (SDL.Key(8))
				{
					// Key 8 removes the last character; an empty name stays empty.
					if (n.Length > 0)
					{
						n = n.Remove(n.Length - 1);
					}
					while (SDL.Key(8))
					{
						SDL.Update();
					}
				}
				else
				{
					char c = (char)SDL.KeyPress;
					// Only letters, spaces and commas are accepted; any other key is dropped.
					if ((c >= 'a' && c <= 'z') || (c >= 'A' && c <= 'Z') || c == ' ' || c == ',')
					{
						n += (char)SDL.KeyPress;
					}
					while (SDL.KeyPressed)
					{
						SDL.Update();
					}
				}
				// The menu is rebuilt and the call ends here, so clicks and drags are ignored
				// while typing.
				CreateMenu();
				return;
			}
			// On the first call, fielders go back to their reset positions and the layout list is
			// cleared and reloaded from the file. A stored index outside the list is pulled back
			// to 0.
			if (first)
			{
				for (int k = 0; k < parent.Fielders; k++)
				{
					parent.Fielder[k].ResetPosition();
				}
				first = false;
				FieldSettingManager.Instance.List.Clear();
				FieldSettingManager.Instance.Load(".\\data\\fields.bdb");
				if (FieldSettingManager.Instance.Index < 0 || FieldSettingManager.Instance.Index > FieldSettingManager.Instance.List.Count - 1)
				{
					FieldSettingManager.Instance.Index = 0;
				}
				FieldSettingManager.Instance.Index = FieldSettingManager.Instance.Index;
			}
			// aq ends up as the option index of the last button under the cursor, or -1; the
			// switch below acts on it.
			base.aq = -1;
			for (int l = 0; l < option.Count; l++)
			{
				if (option[l].MouseOver(SDL.MouseX, SDL.MouseY))
				{
					base.aq = option[l].Index;
				}
			}
			// Releasing the button ends any drag and drops the grab point, so the next press
			// starts fresh.
			if (!SDL.LeftButton)
			{
				hilight = -1;
				click = null;
			}
			int facing = parent.InningStatistics[parent.InningNumber].Facing;
			if (SDL.LeftButton && !SDL.OldLeftButton)
			{
				// A press inside the 200-by-30 name box at the top centre starts name editing; the
				// switch still runs for the same press.
				if (SDL.MouseX > OptionsManager.Instance.Width / 2 - 100 && SDL.MouseX <= OptionsManager.Instance.Width / 2 + 100 && SDL.MouseY >= 5 && SDL.MouseY <= 35)
				{
					edit = true;
				}
				switch (base.aq)
				{
				// AUTO calls SetField on a fresh GameStateChooseDelivery sharing this parent, then
				// marks the field as custom with fidx -1 and the name CUSTOM.
				case 9:
				{
					GameStateChooseDelivery gameStateChooseDelivery2 = new GameStateChooseDelivery();
					gameStateChooseDelivery2.Parent = Parent;
					gameStateChooseDelivery2.SetField();
					fidx = -1;
					n = "CUSTOM";
					CreateMenu();
					break;
				}
				// Previous layout: the index steps back and that entry becomes the selection, its
				// name shown even when Valid is false.
				case 0:
				{
					FieldSettingManager.Instance.Index--;
					fidx = FieldSettingManager.Instance.Index;
					if (FieldSettingManager.Instance.Valid)
					{
						for (int i = 0; i < parent.Fielders; i++)
						{
							// Stored X is degrees and Y is the radius as a fraction of the
							// boundary. For 90 degrees at radius 0.5, radians = π/2, so X = 0 and
							// Y = 0.5 * BoundarySizeH; the pitch centre is not added.
							float radians = FieldSettingManager.Instance.List[FieldSettingManager.Instance.Index].Position[i].X / 360f * (float)Math.PI * 2f;
							float radius = FieldSettingManager.Instance.List[FieldSettingManager.Instance.Index].Position[i].Y;
							string position = parent.InningStatistics[parent.InningNumber].FindPosition(radians, radius);
							// A fielder whose position name contains "slip" is brought to a
							// quarter of the stored radius when the active bowler's type name
							// contains "spin".
							if (position.ToLower().IndexOf("slip") != -1 && PlayerDescriptionManager.Instance.ActiveBowlerDescription.Type.ToString().ToLower().IndexOf("spin") != -1)
							{
								radius /= 4f;
							}
							parent.Fielder[i].Position.X = (float)Math.Cos(radians) * radius * Pitch.Instance.Description.BoundarySizeW;
							parent.Fielder[i].Position.Y = (float)Math.Sin(radians) * radius * Pitch.Instance.Description.BoundarySizeH;
						}
						// In mode 0 a left-handed facing batsman gets the layout mirrored by
						// FixField.
						if (parent.InningStatistics[parent.InningNumber].CloneField == 0 && PlayerDescriptionManager.Instance.List[parent.Batsman[parent.InningStatistics[parent.InningNumber].Facing].Name].BattingHand == PlayerDescription.HandType.Left)
						{
							FixField();
						}
					}
					n = FieldSettingManager.Instance.List[FieldSettingManager.Instance.Index].Name;
					oldN = FieldSettingManager.Instance.List[FieldSettingManager.Instance.Index].Name;
					// FieldSet records that the active batsman's field has been set, adding the
					// key first when it is missing.
					if (!parent.FieldSet.ContainsKey(PlayerDescriptionManager.Instance.ActiveBatsman))
					{
						parent.FieldSet.Add(PlayerDescriptionManager.Instance.ActiveBatsman, value: false);
					}
					parent.FieldSet[PlayerDescriptionManager.Instance.ActiveBatsman] = true;
					CreateMenu();
					break;
				}
				case 1:
				{
					// From a custom field, the first press of next selects entry 0 rather than
					// stepping past it.
					if (fidx != -1)
					{
						FieldSettingManager.Instance.Index++;
					}
					else
					{
						FieldSettingManager.Instance.Index = 0;
					}
					fidx = FieldSettingManager.Instance.Index;
					if (FieldSettingManager.Instance.Valid)
					{
						for (int m = 0; m < parent.Fielders; m++)
						{
							float radians = FieldSettingManager.Instance.List[FieldSettingManager.Instance.Index].Position[m].X / 360f * (float)Math.PI * 2f;
							float radius = FieldSettingManager.Instance.List[FieldSettingManager.Instance.Index].Position[m].Y;
							string position = parent.InningStatistics[parent.InningNumber].FindPosition(radians, radius);
							if (position.ToLower().IndexOf("slip") != -1 && PlayerDescriptionManager.Instance.ActiveBowlerDescription.Type.ToString().ToLower().IndexOf("spin") != -1)
							{
								radius /= 4f;
							}
							parent.Fielder[m].Position.X = (float)Math.Cos(radians) * radius * Pitch.Instance.Description.BoundarySizeW;
							parent.Fielder[m].Position.Y = (float)Math.Sin(radians) * radius * Pitch.Instance.Description.BoundarySizeH;
						}
						if (parent.InningStatistics[parent.InningNumber].CloneField == 0 && PlayerDescriptionManager.Instance.List[parent.Batsman[parent.InningStatistics[parent.InningNumber].Facing].Name].BattingHand == PlayerDescription.HandType.Left)
						{
							FixField();
						}
					}
					n = FieldSettingManager.Instance.List[FieldSettingManager.Instance.Index].Name;
					oldN = FieldSettingManager.Instance.List[FieldSettingManager.Instance.Index].Name;
					if (!parent.FieldSet.ContainsKey(PlayerDescriptionManager.Instance.ActiveBatsman))
					{
						parent.FieldSet.Add(PlayerDescriptionManager.Instance.ActiveBatsman, value: false);
					}
					parent.FieldSet[PlayerDescriptionManager.Instance.ActiveBatsman] = true;
					CreateMenu();
					break;
				}
				// SAVE adds a new layout only if no entry has the same name (ordinal compare,
				// case-sensitive); otherwise it selects the entry of that name, keeping the
				// selected one if it has it. Either way, the current positions are then written
				// into the entry at the current index and the file is rewritten.
				case 2:
				{
					bool nameExists = false;
					for (int i = 0; i < FieldSettingManager.Instance.List.Count; i++)
					{
						if (FieldSettingManager.Instance.List[i].Name.CompareTo(n) == 0)
						{
							nameExists = true;
							if (FieldSettingManager.Instance.List[FieldSettingManager.Instance.Index].Name.CompareTo(n) != 0)
							{
								FieldSettingManager.Instance.Index = i;
							}
							break;
						}
					}
					if (!nameExists)
					{
						FieldSetting fieldSetting = new FieldSetting();
						fieldSetting.Name = n;
						for (int i = 0; i < parent.Fielders; i++)
						{
							// Each fielder is stored in polar form around pp. Degrees from Atan2
							// lie in -180..180, and the radius is elliptical, scaled by
							// BoundarySizeW and BoundarySizeH. A fielder at pp + (0.5 *
							// BoundarySizeW, 0) is stored as (0, 0.5).
							float degrees = (float)Math.Atan2(parent.Fielder[i].Position.Y - pp.Y, parent.Fielder[i].Position.X - pp.X) / ((float)Math.PI * 2f) * 360f;
							float dx = (parent.Fielder[i].Position.X - pp.X) / Pitch.Instance.Description.BoundarySizeW;
							float dy = (parent.Fielder[i].Position.Y - pp.Y) / Pitch.Instance.Description.BoundarySizeH;
							float radius = (float)Math.Sqrt(dx * dx + dy * dy);
							fieldSetting.Position.Add(new Vector3D(degrees, radius, 0f));
						}
						FieldSettingManager.Instance.List.Add(fieldSetting);
						FieldSettingManager.Instance.Index = FieldSettingManager.Instance.List.Count - 1;
					}
					for (int i = 0; i < parent.Fielders; i++)
					{
						float degrees = (float)Math.Atan2(parent.Fielder[i].Position.Y - pp.Y, parent.Fielder[i].Position.X - pp.X) / ((float)Math.PI * 2f) * 360f;
						float dx = (parent.Fielder[i].Position.X - pp.X) / Pitch.Instance.Description.BoundarySizeW;
						float dy = (parent.Fielder[i].Position.Y - pp.Y) / Pitch.Instance.Description.BoundarySizeH;
						float radius = (float)Math.Sqrt(dx * dx + dy * dy);
						FieldSettingManager.Instance.List[FieldSettingManager.Instance.Index].Position[i] = new Vector3D(degrees, radius, 0f);
					}
					FieldSettingManager.Instance.Save(".\\data\\fields.bdb");
					break;
				}
				case 3:
				{
					// OK commits when a valid layout or a custom field is shown. A loaded layout
					// first gets the current positions written back in memory only, since this
					// case does not call Save.
					if (FieldSettingManager.Instance.Valid || fidx == -1)
					{
						if (fidx != -1)
						{
							for (int i = 0; i < parent.Fielders; i++)
							{
								float degrees = (float)Math.Atan2(parent.Fielder[i].Position.Y - pp.Y, parent.Fielder[i].Position.X - pp.X) / ((float)Math.PI * 2f) * 360f;
								float dx = (parent.Fielder[i].Position.X - pp.X) / Pitch.Instance.Description.BoundarySizeW;
								float dy = (parent.Fielder[i].Position.Y - pp.Y) / Pitch.Instance.Description.BoundarySizeH;
								float radius = (float)Math.Sqrt(dx * dx + dy * dy);
								FieldSettingManager.Instance.List[FieldSettingManager.Instance.Index].Position[i] = new Vector3D(degrees, radius, 0f);
							}
						}
						// CloneField 1 keeps one shared list for the innings and 2 keeps one list
						// per bowler; each list is replaced, not appended to.
						if (parent.InningStatistics[parent.InningNumber].CloneField > 0)
						{
							if (parent.InningStatistics[parent.InningNumber].CloneField == 1)
							{
								parent.InningStatistics[parent.InningNumber].SimpleField = new List<Vector3D>();
							}
							else
							{
								if (!parent.InningStatistics[parent.InningNumber].IntermField.ContainsKey(parent.Bowler.Name))
								{
									parent.InningStatistics[parent.InningNumber].IntermField.Add(parent.Bowler.Name, null);
								}
								parent.InningStatistics[parent.InningNumber].IntermField[parent.Bowler.Name] = new List<Vector3D>();
							}
							// For a left-hander, FixField mirrors the field, the mirrored
							// positions are copied into the list, and FixField mirrors back. The
							// fielders end where they were shown, OriginalPosition equals those
							// shown positions, and the list holds the right-handed form.
							bool rightHanded = PlayerDescriptionManager.Instance.List[parent.Batsman[facing].Name].BattingHand == PlayerDescription.HandType.Right;
							if (rightHanded)
							{
								for (int i = 0; i < parent.Fielders; i++)
								{
									parent.Fielder[i].OriginalPosition = parent.Fielder[i].Position.Copy();
									if (parent.InningStatistics[parent.InningNumber].CloneField == 1)
									{
										parent.InningStatistics[parent.InningNumber].SimpleField.Add(parent.Fielder[i].Position.Copy());
									}
									else
									{
										parent.InningStatistics[parent.InningNumber].IntermField[parent.Bowler.Name].Add(parent.Fielder[i].Position.Copy());
									}
								}
							}
							else
							{
								FixField();
								for (int i = 0; i < parent.Fielders; i++)
								{
									if (parent.InningStatistics[parent.InningNumber].CloneField == 1)
									{
										parent.InningStatistics[parent.InningNumber].SimpleField.Add(parent.Fielder[i].Position.Copy());
									}
									else
									{
										parent.InningStatistics[parent.InningNumber].IntermField[parent.Bowler.Name].Add(parent.Fielder[i].Position.Copy());
									}
									parent.Fielder[i].OriginalPosition = parent.Fielder[i].Position.Copy();
								}
								FixField();
							}
						}
						else
						{
							// Mode 0 keys the list by bowler and facing batsman and stores
							// positions as shown, with no mirroring.
							if (!parent.InningStatistics[parent.InningNumber].Bowler[parent.Bowler.Name].Field.ContainsKey(parent.Batsman[facing].Name))
							{
								parent.InningStatistics[parent.InningNumber].Bowler[parent.Bowler.Name].Field.Add(parent.Batsman[facing].Name, new List<Vector3D>());
							}
							parent.InningStatistics[parent.InningNumber].Bowler[parent.Bowler.Name].Field[parent.Batsman[facing].Name] = new List<Vector3D>();
							for (int i = 0; i < parent.Fielders; i++)
							{
								parent.Fielder[i].OriginalPosition = parent.Fielder[i].Position.Copy();
								parent.InningStatistics[parent.InningNumber].Bowler[parent.Bowler.Name].Field[parent.Batsman[facing].Name].Add(parent.Fielder[i].Position.Copy());
							}
						}
					}
					if (!parent.FieldSet.ContainsKey(PlayerDescriptionManager.Instance.ActiveBatsman))
					{
						parent.FieldSet.Add(PlayerDescriptionManager.Instance.ActiveBatsman, value: false);
					}
					parent.FieldSet[PlayerDescriptionManager.Instance.ActiveBatsman] = true;
					// LastHand lets CANCEL and UNDO tell whether OriginalPosition was saved for
					// the other batting hand and must be mirrored.
					parent.LastHand = PlayerDescriptionManager.Instance.List[parent.Batsman[parent.InningStatistics[parent.InningNumber].Facing].Name].BattingHand;
					// The fade-out starts before the state is removed, and the return skips the
					// drag code.
					ModalRenderFadeOut(120f);
					parent.RemoveState();
					return;
				}
				// Every fielder goes back to OriginalPosition, mirrored across the pitch centre
				// line when the facing batsman's hand differs from LastHand. The editor then
				// closes without touching the innings records.
				case 6:
				{
					for (int k = 0; k < parent.Fielders; k++)
					{
						parent.Fielder[k].Position = parent.Fielder[k].OriginalPosition.Copy();
						if (parent.LastHand != PlayerDescriptionManager.Instance.List[parent.Batsman[parent.InningStatistics[parent.InningNumber].Facing].Name].BattingHand)
						{
							float offset = Pitch.Instance.Position.X + PitchDescription.PITCH_WIDTH / 2 - parent.Fielder[k].Position.X;
							parent.Fielder[k].Position.X = Pitch.Instance.Position.X + PitchDescription.PITCH_WIDTH / 2 + offset;
						}
					}
					ModalRenderFadeOut(120f);
					parent.RemoveState();
					return;
				}
				// CreateMenu is rerun so the toggled DETAIL state shows on the button label.
				case 8:
				{
					showScores = !showScores;
					CreateMenu();
					break;
				}
				// UNDO calls Load with the selected entry's name, then puts fielders back at
				// OriginalPosition with the same hand check as CANCEL. It returns before the drag
				// code runs.
				case 7:
				{
					if (FieldSettingManager.Instance.Index != -1)
					{
						FieldSettingManager.Instance.Load(".\\data\\fields.bdb", FieldSettingManager.Instance.List[FieldSettingManager.Instance.Index].Name);
					}
					for (int l = 0; l < parent.Fielders; l++)
					{
						parent.Fielder[l].Position = parent.Fielder[l].OriginalPosition.Copy();
						if (parent.LastHand != PlayerDescriptionManager.Instance.List[parent.Batsman[parent.InningStatistics[parent.InningNumber].Facing].Name].BattingHand)
						{
							float offset = Pitch.Instance.Position.X + PitchDescription.PITCH_WIDTH / 2 - parent.Fielder[l].Position.X;
							parent.Fielder[l].Position.X = Pitch.Instance.Position.X + PitchDescription.PITCH_WIDTH / 2 + offset;
						}
					}
					return;
				}
				// Appends a layout named USER-DEFINED plus the list count (with five entries it is
				// USER-DEFINED5), built from the current positions, then selects it and shows its
				// name.
				case 4:
				{
					FieldSetting fieldSetting = new FieldSetting();
					fieldSetting.Name = "USER-DEFINED" + FieldSettingManager.Instance.List.Count;
					for (int i = 0; i < parent.Fielders; i++)
					{
						float degrees = (float)Math.Atan2(parent.Fielder[i].Position.Y - pp.Y, parent.Fielder[i].Position.X - pp.X) / ((float)Math.PI * 2f) * 360f;
						float dx = (parent.Fielder[i].Position.X - pp.X) / Pitch.Instance.Description.BoundarySizeW;
						float dy = (parent.Fielder[i].Position.Y - pp.Y) / Pitch.Instance.Description.BoundarySizeH;
						float radius = (float)Math.Sqrt(dx * dx + dy * dy);
						fieldSetting.Position.Add(new Vector3D(degrees, radius, 0f));
					}
					FieldSettingManager.Instance.List.Add(fieldSetting);
					FieldSettingManager.Instance.Index = FieldSettingManager.Instance.List.Count - 1;
					if (FieldSettingManager.Instance.Valid)
					{
						for (int i = 0; i < parent.Fielders; i++)
						{
							float degrees = (float)Math.Atan2(parent.Fielder[i].Position.Y - pp.Y, parent.Fielder[i].Position.X - pp.X) / ((float)Math.PI * 2f) * 360f;
							float dx = (parent.Fielder[i].Position.X - pp.X) / Pitch.Instance.Description.BoundarySizeW;
							float dy = (parent.Fielder[i].Position.Y - pp.Y) / Pitch.Instance.Description.BoundarySizeH;
							float radius = (float)Math.Sqrt(dx * dx + dy * dy);
							FieldSettingManager.Instance.List[FieldSettingManager.Instance.Index].Position[i] = new Vector3D(degrees, radius, 0f);
						}
					}
					n = FieldSettingManager.Instance.List[FieldSettingManager.Instance.Index].Name;
					oldN = FieldSettingManager.Instance.List[FieldSettingManager.Instance.Index].Name;
					if (!parent.FieldSet.ContainsKey(PlayerDescriptionManager.Instance.ActiveBatsman))
					{
						parent.FieldSet.Add(PlayerDescriptionManager.Instance.ActiveBatsman, value: false);
					}
					parent.FieldSet[PlayerDescriptionManager.Instance.ActiveBatsman] = true;
					CreateMenu();
					break;
				}
				// ERASE needs at least two layouts, so it never empties the list. After removal
				// the index steps back unless it was 0, where the next entry slides into place;
				// the file is not rewritten here.
				case 5:
				{
					if (FieldSettingManager.Instance.List.Count > 1)
					{
						FieldSettingManager.Instance.List.RemoveAt(FieldSettingManager.Instance.Index);
						if (FieldSettingManager.Instance.Index > 0)
						{
							FieldSettingManager.Instance.Index--;
						}
						// The entry that becomes selected has its positions overwritten in memory
						// with the fielders' current positions.
						if (FieldSettingManager.Instance.Valid)
						{
							for (int i = 0; i < parent.Fielders; i++)
							{
								float degrees = (float)Math.Atan2(parent.Fielder[i].Position.Y - pp.Y, parent.Fielder[i].Position.X - pp.X) / ((float)Math.PI * 2f) * 360f;
								float dx = (parent.Fielder[i].Position.X - pp.X) / Pitch.Instance.Description.BoundarySizeW;
								float dy = (parent.Fielder[i].Position.Y - pp.Y) / Pitch.Instance.Description.BoundarySizeH;
								float radius = (float)Math.Sqrt(dx * dx + dy * dy);
								FieldSettingManager.Instance.List[FieldSettingManager.Instance.Index].Position[i] = new Vector3D(degrees, radius, 0f);
							}
						}
						n = FieldSettingManager.Instance.List[FieldSettingManager.Instance.Index].Name;
						oldN = FieldSettingManager.Instance.List[FieldSettingManager.Instance.Index].Name;
						if (!parent.FieldSet.ContainsKey(PlayerDescriptionManager.Instance.ActiveBatsman))
						{
							parent.FieldSet.Add(PlayerDescriptionManager.Instance.ActiveBatsman, value: false);
						}
						parent.FieldSet[PlayerDescriptionManager.Instance.ActiveBatsman] = true;
					}
					CreateMenu();
					break;
				}
				// The mode button cycles CloneField 0, 1, 2, 0, rebuilds the field through
				// SetField, and stores it for the new mode the same way OK does, without closing
				// the editor.
				case 10:
				{
					parent.InningStatistics[parent.InningNumber].CloneField = (parent.InningStatistics[parent.InningNumber].CloneField + 1) % 3;
					GameStateChooseDelivery gameStateChooseDelivery = new GameStateChooseDelivery();
					gameStateChooseDelivery.Parent = Parent;
					gameStateChooseDelivery.SetField();
					fidx = -1;
					n = "CUSTOM";
					// In mode 0 the list is kept per bowler and facing batsman, and fielders keep
					// their positions.
					if (parent.InningStatistics[parent.InningNumber].CloneField == 0)
					{
						if (!parent.InningStatistics[parent.InningNumber].Bowler[parent.Bowler.Name].Field.ContainsKey(parent.Batsman[facing].Name))
						{
							parent.InningStatistics[parent.InningNumber].Bowler[parent.Bowler.Name].Field.Add(parent.Batsman[facing].Name, new List<Vector3D>());
						}
						parent.InningStatistics[parent.InningNumber].Bowler[parent.Bowler.Name].Field[parent.Batsman[facing].Name] = new List<Vector3D>();
						for (int i = 0; i < parent.Fielders; i++)
						{
							parent.Fielder[i].OriginalPosition = parent.Fielder[i].Position.Copy();
							parent.InningStatistics[parent.InningNumber].Bowler[parent.Bowler.Name].Field[parent.Batsman[facing].Name].Add(parent.Fielder[i].Position.Copy());
						}
						CreateMenu();
						break;
					}
					if (parent.InningStatistics[parent.InningNumber].CloneField == 1)
					{
						parent.InningStatistics[parent.InningNumber].SimpleField = new List<Vector3D>();
					}
					else
					{
						if (!parent.InningStatistics[parent.InningNumber].IntermField.ContainsKey(parent.Bowler.Name))
						{
							parent.InningStatistics[parent.InningNumber].IntermField.Add(parent.Bowler.Name, null);
						}
						parent.InningStatistics[parent.InningNumber].IntermField[parent.Bowler.Name] = new List<Vector3D>();
					}
					// Same mirroring as in OK, so the stored list for a left-hander holds the
					// right-handed form.
					bool rightHanded = PlayerDescriptionManager.Instance.List[parent.Batsman[facing].Name].BattingHand == PlayerDescription.HandType.Right;
					if (rightHanded)
					{
						for (int i = 0; i < parent.Fielders; i++)
						{
							parent.Fielder[i].OriginalPosition = parent.Fielder[i].Position.Copy();
							if (parent.InningStatistics[parent.InningNumber].CloneField == 1)
							{
								parent.InningStatistics[parent.InningNumber].SimpleField.Add(parent.Fielder[i].Position.Copy());
							}
							else
							{
								parent.InningStatistics[parent.InningNumber].IntermField[parent.Bowler.Name].Add(parent.Fielder[i].Position.Copy());
							}
						}
					}
					else
					{
						FixField();
						for (int i = 0; i < parent.Fielders; i++)
						{
							if (parent.InningStatistics[parent.InningNumber].CloneField == 1)
							{
								parent.InningStatistics[parent.InningNumber].SimpleField.Add(parent.Fielder[i].Position.Copy());
							}
							else
							{
								parent.InningStatistics[parent.InningNumber].IntermField[parent.Bowler.Name].Add(parent.Fielder[i].Position.Copy());
							}
							parent.Fielder[i].OriginalPosition = parent.Fielder[i].Position.Copy();
						}
						FixField();
					}
					CreateMenu();
					break;
				}
				}
			}
			// A press on the keeper (hilight 0) does nothing here; a held press on a fielder drags
			// it.
			if (hilight != -1 && SDL.LeftButton)
			{
				if (hilight == 0)
				{
					return;
				}
				// The grab point is taken once per drag; later frames measure the mouse against
				// it.
				if (click == null)
				{
					click = new Vector2D(SDL.MouseX, SDL.MouseY);
				}
				// Subtracting the grab offset, click minus topLeft, makes dx and dy the offset of
				// the marker's base from the screen centre, so the marker does not jump to the
				// cursor. With the marker base at the centre and the mouse unmoved since the
				// press, dx = dy = 0.
				float dx = -(OptionsManager.Instance.Width / 2 - (SDL.MouseX - (click.X - topLeft.X)));
				float dy = -(OptionsManager.Instance.Height / 2 - (SDL.MouseY - (click.Y - topLeft.Y)));
				// Screen offset is made relative to the drawn ellipse: half-width (Width-20)/2 and
				// half-height (Height-90)/2. ellipseRadius is the elliptical radius, and
				// radiusOverHalfHeight and radiusOverHalfWidth are the plain distance over each
				// half-axis.
				float relX = dx / ((OptionsManager.Instance.Width - 20) / 2);
				float relY = dy / ((OptionsManager.Instance.Height - 90) / 2);
				float ellipseRadius = (float)Math.Sqrt(relX * relX + relY * relY);
				float radiusOverHalfHeight = (float)Math.Sqrt(dx * dx + dy * dy) / ((OptionsManager.Instance.Height - 90) / 2);
				float radiusOverHalfWidth = (float)Math.Sqrt(dx * dx + dy * dy) / ((OptionsManager.Instance.Width - 20) / 2);
				// The angle is brought into 0..360 degrees, and the clamps below keep a dragged
				// fielder at most 0.975 of the way to the boundary.
				float radians = (float)Math.Atan2(dy, dx);
				if (radians < 0f)
				{
					radians += (float)Math.PI * 2f;
				}
				angle = radians / ((float)Math.PI * 2f) * 360f;
				if (ellipseRadius > 0.975f)
				{
					ellipseRadius = 0.975f;
				}
				dist = ellipseRadius;
				if (radiusOverHalfWidth > 0.975f)
				{
					radiusOverHalfWidth = 0.975f;
				}
				if (radiusOverHalfHeight > 0.975f)
				{
					radiusOverHalfHeight = 0.975f;
				}
				float degrees = angle;
				// Each axis uses its own plain ratio. On a 1024-pixel-wide screen the half-width
				// is 502, so a mouse offset of (251, 0) gives radiusOverHalfWidth 0.5, x = pp.X +
				// 0.5 * BoundaryRadiusW and y = pp.Y.
				float x = pp.X + (float)Math.Cos(degrees / 180f * Math.PI) * Math.Abs(radiusOverHalfWidth) * (float)Field.Instance.BoundaryRadiusW;
				float y = pp.Y + (float)Math.Sin(degrees / 180f * Math.PI) * Math.Abs(radiusOverHalfHeight) * (float)Field.Instance.BoundaryRadiusH;
				// pp is moved to the pitch's corner for the overlap test and moved back
				// afterwards, because it is read as the centre elsewhere.
				pp.X -= PitchDescription.PITCH_WIDTH / 2;
				pp.Y -= PitchDescription.PITCH_LENGTH / 2;
				// A drop within 15 units of the pitch rectangle is pushed to a corner of that
				// 15-unit margin. x goes to the left or right edge and y to the near or far end,
				// depending on which half of the pitch it fell in.
				if (x >= pp.X - 15f && x <= pp.X + (float)PitchDescription.PITCH_WIDTH + 15f && y >= pp.Y - 15f && y <= pp.Y + (float)PitchDescription.PITCH_LENGTH + 15f)
				{
					if (x > pp.X + PitchDescription.PITCH_WIDTH / 2)
					{
						x = pp.X + (float)PitchDescription.PITCH_WIDTH + 15f;
					}
					if (x <= pp.X + PitchDescription.PITCH_WIDTH / 2)
					{
						x = pp.X - 15f;
					}
					if (y > pp.Y + PitchDescription.PITCH_LENGTH / 2)
					{
						y = pp.Y + (float)PitchDescription.PITCH_LENGTH + 15f;
					}
					if (y <= pp.Y + PitchDescription.PITCH_LENGTH / 2)
					{
						y = pp.Y - 15f;
					}
				}
				pp.X += PitchDescription.PITCH_WIDTH / 2;
				pp.Y += PitchDescription.PITCH_LENGTH / 2;
				// hilight - 1 maps back to the fielder index; any drag turns the field into a
				// custom one.
				parent.Fielder[hilight - 1].Position = new Vector3D(x, y, 0f);
				fidx = -1;
				n = "CUSTOM";
			}
		}

		/// <summary>
		/// Tests whether (px, py) lies in the axis-aligned ellipse centred at (ex, ey) with
		/// semi-axes w and h; points on the edge count as inside. With w = 2 and h = 1, a point 2
		/// to the right of the centre gives 4/4 + 0 = 1 and passes.
		/// </summary>
		public bool IsPointInsideEllipse(float px, float py, float w, float h, float ex, float ey)
		{
			float dx = px - ex;
			float dy = py - ey;
			return dx * dx / (w * w) + dy * dy / (h * h) <= 1f;
		}

		/// <summary>
		/// Besides drawing, this method moves fielders. Each frame it enforces the leg-side limit,
		/// the number allowed outside the ring and the boundary, and it sets hilight, topLeft,
		/// angle and dist for ProcessInput.
		/// </summary>
		public override void ProcessVisual(float ms, float ms2)
		{
			// While another state is on top of the stack, only the loader is drawn.
			if (parent.State.Count > 0 && parent.State.Peek().GetType() != typeof(GameStateFieldEditor))
			{
				Game.UpdateLoader(ms, true, 500, true);
				return;
			}
			OpenGL.DrawBox(0, 0, OpenGL.Width, OpenGL.Height, Colour.White, Colour.White, Colour.White, Colour.White);
			Gl.glColor3f(1f, 1f, 1f);
			SpritesheetManager.Instance.GetSpriteSheet("logo").BlitSpriteScale2D("logo", "base", 0, OpenGL.Width / 2 - 416, OpenGL.Height / 2 - 322, 833f, 644f);
			OpenGL.DrawBox(0f, 0f, OpenGL.Width, OpenGL.Height, Game.black);
			Font font = FontManager.Instance.GetFont(".\\textures\\font_default.png");
			Colour colour = new Colour(0.05f, 0.31f, 0.38f, 0.6f);
			Colour colour3 = colour;
			int halfHeight = (OptionsManager.Instance.Height - 90) / 2;
			int halfWidth = (OptionsManager.Instance.Width - 20) / 2;
			// The ellipse is kept no wider than 16:9. If halfHeight / halfWidth is below 0.5625,
			// the width is cut: at 1920 by 600 the half-axes 950 and 255 give 0.27, so halfWidth
			// becomes 255 * 16 / 9 = 453.
			if ((float)halfHeight / (float)halfWidth < 0.5625f)
			{
				halfWidth = (int)((float)(halfHeight * 16) / 9f);
			}
			Colour color = new Colour(0f, 0.25f, 0f, 0.5f);
			// The outer ellipse stands for the boundary, and the half-size one for the ring used
			// by the fielding limit below.
			OpenGL.DrawFilledCircle(OptionsManager.Instance.Width / 2, OptionsManager.Instance.Height / 2, halfWidth, halfHeight, color, 32);
			OpenGL.DrawFilledCircle(OptionsManager.Instance.Width / 2, OptionsManager.Instance.Height / 2, halfWidth / 2, halfHeight / 2, c2, 32);
			Gl.glLineWidth(2f);
			OpenGL.DrawEllipse(OptionsManager.Instance.Width / 2, OptionsManager.Instance.Height / 2, halfWidth, halfHeight, Colour.White, 32);
			OpenGL.DrawEllipse(OptionsManager.Instance.Width / 2, OptionsManager.Instance.Height / 2, halfWidth / 2, halfHeight / 2, Colour.Grey, 32);
			Gl.glLineWidth(1f);
			int markerX = 0;
			int markerY = 0;
			float radians = 0f;
			float radius = 0f;
			color = new Colour(0.95f, 0.5f, 0.5f, 1f);
			// World coordinates map to the screen by dividing by the boundary radius and
			// multiplying by the half-axis. The pitch sprite is drawn with the origin moved to the
			// screen centre, then moved back.
			int pitchLeft = (int)(Pitch.Instance.Position.X / (float)Field.Instance.BoundaryRadiusW * (float)halfWidth);
			int pitchTop = (int)(Pitch.Instance.Position.Y / (float)Field.Instance.BoundaryRadiusH * (float)halfHeight);
			int pitchRight = (int)((Pitch.Instance.Position.X + (float)PitchDescription.PITCH_WIDTH) / (float)Field.Instance.BoundaryRadiusW * (float)halfWidth);
			int pitchBottom = (int)((Pitch.Instance.Position.Y + (float)PitchDescription.PITCH_LENGTH) / (float)Field.Instance.BoundaryRadiusH * (float)halfHeight);
			Gl.glTranslatef(OptionsManager.Instance.Width / 2, OptionsManager.Instance.Height / 2, 0f);
			SpritesheetManager.Instance.GetSpriteSheet("pitch").BlitSpriteScale2D("pitch", "base", 0, pitchLeft, pitchTop, pitchRight - pitchLeft + 1, pitchBottom - pitchTop + 1);
			Gl.glTranslatef(-(OptionsManager.Instance.Width / 2), -(OptionsManager.Instance.Height / 2), 0f);
			int facing = parent.InningStatistics[parent.InningNumber].Facing;
			string name = parent.Batsman[facing].Name;
			BatsmanStatistics batsmanStatistics = parent.InningStatistics[parent.InningNumber].Batsman[name];
			float mostRuns = 0f;
			foreach (string key in batsmanStatistics.RunsScored.Keys)
			{
				if ((float)batsmanStatistics.RunsScored[key] > mostRuns)
				{
					mostRuns = batsmanStatistics.RunsScored[key];
				}
			}
			// With DETAIL on, each scoring shot is drawn as a straight line from its first to its
			// last recorded point, scaled like the pitch.
			if (batsmanStatistics != null && batsmanStatistics.RunsScored != null && showScores)
			{
				foreach (int key2 in batsmanStatistics.ScoringShots.Keys)
				{
					for (int i = 0; i < batsmanStatistics.ScoringShots[key2].Count; i++)
					{
						float dx = batsmanStatistics.ScoringShots[key2][i][0].X - batsmanStatistics.ScoringShots[key2][i][batsmanStatistics.ScoringShots[key2][i].Count - 1].X;
						float dy = batsmanStatistics.ScoringShots[key2][i][0].Y - batsmanStatistics.ScoringShots[key2][i][batsmanStatistics.ScoringShots[key2][i].Count - 1].Y;
						float shotAngle = (float)Math.Atan2(dy, dx);
						bool overlaps = false;
						for (int j = 0; j < batsmanStatistics.ScoringShots[key2].Count; j++)
						{
							if (i != j)
							{
								float otherDx = batsmanStatistics.ScoringShots[key2][j][0].X - batsmanStatistics.ScoringShots[key2][j][batsmanStatistics.ScoringShots[key2][j].Count - 1].X;
								float otherDy = batsmanStatistics.ScoringShots[key2][j][0].Y - batsmanStatistics.ScoringShots[key2][j][batsmanStatistics.ScoringShots[key2][j].Count - 1].Y;
								float otherAngle = (float)Math.Atan2(otherDy, otherDx);
								// Diff never returns a negative value, so this test never passes
								// and overlaps stays false.
								if (Diff(shotAngle, otherAngle) < 0.0)
								{
									overlaps = true;
									break;
								}
							}
						}
						if (!overlaps)
						{
							float startX = batsmanStatistics.ScoringShots[key2][i][0].X;
							float startY = batsmanStatistics.ScoringShots[key2][i][0].Y;
							float endX = batsmanStatistics.ScoringShots[key2][i][batsmanStatistics.ScoringShots[key2][i].Count - 1].X;
							float endY = batsmanStatistics.ScoringShots[key2][i][batsmanStatistics.ScoringShots[key2][i].Count - 1].Y;
							startX = startX / (float)Field.Instance.BoundaryRadiusW * (float)halfWidth;
							startY = startY / (float)Field.Instance.BoundaryRadiusH * (float)halfHeight;
							endX = endX / (float)Field.Instance.BoundaryRadiusW * (float)halfWidth;
							endY = endY / (float)Field.Instance.BoundaryRadiusH * (float)halfHeight;
							color = new Colour(1f, 1f, 0f, 0.75f);
							Gl.glLineWidth(3f);
							OpenGL.DrawLine((int)startX, (int)startY, (int)endX, (int)endY, color);
							Gl.glLineWidth(1f);
						}
					}
				}
			}
			color = new Colour(0.95f, 0.5f, 0.5f, 1f);
			Gl.glColor4f(1f, 1f, 1f, 1f);
			// The keeper marker uses the same world-to-screen scaling, measured from pp; the
			// sprite's bottom centre sits on the point, with its shadow drawn first.
			float keeperDx = parent.WicketKeeper.Position.X - pp.X;
			float keeperDy = parent.WicketKeeper.Position.Y - pp.Y;
			radians = (float)Math.Atan2(keeperDy, keeperDx);
			radius = (float)Math.Sqrt(keeperDx * keeperDx + keeperDy * keeperDy);
			markerX = OptionsManager.Instance.Width / 2 + (int)(Math.Cos((double)radians) * (double)radius / (float)Field.Instance.BoundaryRadiusW * (double)halfWidth);
			markerY = OptionsManager.Instance.Height / 2 + (int)(Math.Sin((double)radians) * (double)radius / (float)Field.Instance.BoundaryRadiusH * (double)halfHeight);
			float markerWidth = SpritesheetManager.Instance.GetSpriteSheet("gui").Sprites["gui"].Animations["marker_red"].Frames[0].Width;
			float markerHeight = SpritesheetManager.Instance.GetSpriteSheet("gui").Sprites["gui"].Animations["marker_red"].Frames[0].Height;
			SpritesheetManager.Instance.GetSpriteSheet("gui").BlitSprite2DShadow("gui", "marker_red", 0, (float)markerX - markerWidth / 2f, (float)markerY - markerHeight, TimeManager.Instance.Position.X, TimeManager.Instance.Position.Y, TimeManager.Instance.Position.Z);
			SpritesheetManager.Instance.GetSpriteSheet("gui").BlitSprite2D("gui", "marker_red", 0, (float)markerX - markerWidth / 2f, (float)markerY - markerHeight);
			// Resting the cursor on the keeper with the button up sets hilight 0, which only shows
			// a label.
			if ((float)SDL.MouseX >= (float)markerX - markerWidth / 2f && (float)SDL.MouseX <= (float)markerX + markerWidth / 2f && SDL.MouseY >= markerY - markerHeight && SDL.MouseY <= markerY && !SDL.LeftButton)
			{
				hilight = 0;
			}
			// val is how many fielders may stand outside the ring: at most 4 by default. It is
			// replaced by the third value of each FieldRestrictions row whose inclusive over range
			// contains the current over count, and a later matching row wins. With a row {0, 10,
			// 2} and 5 overs, val is 2.
			int val = Math.Min(4, parent.Fielders);
			for (int k = 0; k < parent.FieldRestrictions.Count; k++)
			{
				if (parent.InningStatistics[parent.InningNumber].Over.Count >= parent.FieldRestrictions[k][0] && parent.InningStatistics[parent.InningNumber].Over.Count <= parent.FieldRestrictions[k][1])
				{
					val = parent.FieldRestrictions[k][2];
				}
			}
			// This loop only draws marker shadows, so every shadow lies beneath the markers drawn
			// later; outsideCount is filled in the ring loop further down.
			int outsideCount = 0;
			for (int l = 0; l < parent.Fielders; l++)
			{
				float dx = parent.Fielder[l].Position.X - Pitch.Instance.Position.X - PitchDescription.PITCH_WIDTH / 2;
				float dy = parent.Fielder[l].Position.Y - Pitch.Instance.Position.Y - PitchDescription.PITCH_LENGTH / 2;
				radians = (float)Math.Atan2(dy, dx);
				if (radians < 0f)
				{
					radians += (float)Math.PI * 2f;
				}
				radius = (float)Math.Sqrt(dx * dx + dy * dy);
				markerX = OptionsManager.Instance.Width / 2 + (int)(Math.Cos((double)radians) * (double)radius / (float)Field.Instance.BoundaryRadiusW * (double)halfWidth);
				markerY = OptionsManager.Instance.Height / 2 + (int)(Math.Sin((double)radians) * (double)radius / (float)Field.Instance.BoundaryRadiusH * (double)halfHeight);
				markerWidth = SpritesheetManager.Instance.GetSpriteSheet("gui").Sprites["gui"].Animations["marker_gold"].Frames[0].Width;
				markerHeight = SpritesheetManager.Instance.GetSpriteSheet("gui").Sprites["gui"].Animations["marker_gold"].Frames[0].Height;
				SpritesheetManager.Instance.GetSpriteSheet("gui").BlitSprite2DShadow("gui", "marker_gold", 0, (float)markerX - markerWidth / 2f, (float)markerY - markerHeight, TimeManager.Instance.Position.X, TimeManager.Instance.Position.Y, TimeManager.Instance.Position.Z);
			}
			// Leg-side limit: for a right-hander, fielders with dx > 0 count toward maxLegField,
			// and for a left-hander those with dx <= 0. Once the count is reached, each further
			// one is moved to the opposite side at 0.45 of the boundary, X mirrored and Y on the
			// same angle, and counted on the off side.
			int legSideCount = 0;
			int offSideCount = 0;
			for (int m = 0; m < parent.Fielders; m++)
			{
				float dx = parent.Fielder[m].Position.X - Pitch.Instance.Position.X - PitchDescription.PITCH_WIDTH / 2;
				float dy = parent.Fielder[m].Position.Y - Pitch.Instance.Position.Y - PitchDescription.PITCH_LENGTH / 2;
				bool rightHanded = PlayerDescriptionManager.Instance.List[parent.Batsman[facing].Name].BattingHand == PlayerDescription.HandType.Right;
				radians = (float)Math.Atan2(dy, dx);
				while (radians < 0f)
				{
					radians += (float)Math.PI * 2f;
				}
				dx /= (float)Field.Instance.BoundaryRadiusW;
				dy /= (float)Field.Instance.BoundaryRadiusH;
				radius = (float)Math.Sqrt(dx * dx + dy * dy);
				if (rightHanded)
				{
					if (dx > 0f)
					{
						if (legSideCount >= parent.maxLegField)
						{
							parent.Fielder[m].Position.X = Pitch.Instance.Position.X + PitchDescription.PITCH_WIDTH / 2 - (float)Math.Cos((double)radians) * 0.5f * 0.9f * (float)Field.Instance.BoundaryRadiusW;
							parent.Fielder[m].Position.Y = Pitch.Instance.Position.Y + PitchDescription.PITCH_LENGTH / 2 + (float)Math.Sin((double)radians) * 0.5f * 0.9f * (float)Field.Instance.BoundaryRadiusH;
							parent.Fielder[m].Position.Z = 0f;
							offSideCount++;
						}
						else
						{
							legSideCount++;
						}
					}
					else
					{
						offSideCount++;
					}
				}
				else if (dx > 0f)
				{
					offSideCount++;
				}
				else if (legSideCount >= parent.maxLegField)
				{
					parent.Fielder[m].Position.X = Pitch.Instance.Position.X + PitchDescription.PITCH_WIDTH / 2 - (float)Math.Cos((double)radians) * 0.5f * 0.9f * (float)Field.Instance.BoundaryRadiusW;
					parent.Fielder[m].Position.Y = Pitch.Instance.Position.Y + PitchDescription.PITCH_LENGTH / 2 + (float)Math.Sin((double)radians) * 0.5f * 0.9f * (float)Field.Instance.BoundaryRadiusH;
					parent.Fielder[m].Position.Z = 0f;
					offSideCount++;
				}
				else
				{
					legSideCount++;
				}
			}
			// Ring and boundary pass, in fielder order; the empty for loop only brings radians
			// into 0..2π.
			for (int i = 0; i < parent.Fielders; i++)
			{
				float dx = parent.Fielder[i].Position.X - Pitch.Instance.Position.X - PitchDescription.PITCH_WIDTH / 2;
				float dy = parent.Fielder[i].Position.Y - Pitch.Instance.Position.Y - PitchDescription.PITCH_LENGTH / 2;
				for (radians = (float)Math.Atan2(dy, dx); radians < 0f; radians += (float)Math.PI * 2f)
				{
				}
				dx /= (float)Field.Instance.BoundaryRadiusW;
				dy /= (float)Field.Instance.BoundaryRadiusH;
				radius = (float)Math.Sqrt(dx * dx + dy * dy);
				bool outsideRing = false;
				// The ring is the ellipse at half the boundary radii around the pitch centre.
				if (!IsPointInsideEllipse(parent.Fielder[i].Position.X, parent.Fielder[i].Position.Y, (float)Field.Instance.BoundaryRadiusW * 0.5f, (float)Field.Instance.BoundaryRadiusH * 0.5f, Pitch.Instance.Position.X + PitchDescription.PITCH_WIDTH / 2, Pitch.Instance.Position.Y + PitchDescription.PITCH_LENGTH / 2))
				{
					outsideCount++;
					outsideRing = true;
				}
				bool outsideBoundary = false;
				if (!IsPointInsideEllipse(parent.Fielder[i].Position.X, parent.Fielder[i].Position.Y, Field.Instance.BoundaryRadiusW, Field.Instance.BoundaryRadiusH, Pitch.Instance.Position.X + PitchDescription.PITCH_WIDTH / 2, Pitch.Instance.Position.Y + PitchDescription.PITCH_LENGTH / 2))
				{
					outsideBoundary = true;
				}
				// outsideCount is counted before this test, so the first val fielders outside the ring
				// stay where they are and only later ones are moved.
				if (outsideRing && outsideCount > val)
				{
					// The moved fielder goes to 0.45 of the boundary on the same angle, just
					// inside the ring.
					parent.Fielder[i].Position.X = Pitch.Instance.Position.X + PitchDescription.PITCH_WIDTH / 2 + (float)Math.Cos((double)radians) * 0.5f * 0.9f * (float)Field.Instance.BoundaryRadiusW;
					parent.Fielder[i].Position.Y = Pitch.Instance.Position.Y + PitchDescription.PITCH_LENGTH / 2 + (float)Math.Sin((double)radians) * 0.5f * 0.9f * (float)Field.Instance.BoundaryRadiusH;
					parent.Fielder[i].Position.Z = 0f;
					if (fidx == -1)
					{
						n = "CUSTOM";
						oldN = "CUSTOM";
					}
				}
				else if (outsideBoundary)
				{
					// A fielder beyond the boundary is pulled in to 0.9 of it on the same angle. A
					// loaded layout keeps its name; otherwise the name goes back to CUSTOM.
					parent.Fielder[i].Position.X = Pitch.Instance.Position.X + PitchDescription.PITCH_WIDTH / 2 + (float)Math.Cos((double)radians) * 0.9f * (float)Field.Instance.BoundaryRadiusW;
					parent.Fielder[i].Position.Y = Pitch.Instance.Position.Y + PitchDescription.PITCH_LENGTH / 2 + (float)Math.Sin((double)radians) * 0.9f * (float)Field.Instance.BoundaryRadiusH;
					parent.Fielder[i].Position.Z = 0f;
					if (fidx == -1)
					{
						n = "CUSTOM";
						oldN = "CUSTOM";
					}
				}
				markerX = OptionsManager.Instance.Width / 2 + (int)(dx * (float)halfWidth);
				markerY = OptionsManager.Instance.Height / 2 + (int)(dy * (float)halfHeight);
				markerWidth = (float)SpritesheetManager.Instance.GetSpriteSheet("gui").Sprites["gui"].Animations["marker_gold"].Frames[0].Width;
				markerHeight = (float)SpritesheetManager.Instance.GetSpriteSheet("gui").Sprites["gui"].Animations["marker_gold"].Frames[0].Height;
				SpritesheetManager.Instance.GetSpriteSheet("gui").BlitSprite2D("gui", "marker_gold", 0, (float)markerX - markerWidth / 2f, (float)markerY - markerHeight);
				// Hovering with the button up selects this fielder for dragging and records its
				// marker base in topLeft. While a drag is held, hilight stays put and only angle
				// and dist follow the hovered marker.
				if (SDL.MouseX >= markerX - markerWidth / 2 && SDL.MouseX <= markerX + markerWidth / 2 && SDL.MouseY >= markerY - markerHeight && SDL.MouseY <= markerY)
				{
					if (!SDL.LeftButton)
					{
						hilight = 1 + i;
						topLeft.X = markerX;
						topLeft.Y = markerY;
					}
					angle = radians / ((float)Math.PI * 2f) * 360f;
					dist = radius;
				}
			}
			Gl.glColor4f(1f, 1f, 1f, 1f);
			for (int i = 0; i < option.Count; i++)
			{
				option[i].Draw(base.aq, ms);
			}
			// While editing, one extra character from the font is appended after the name.
			string text = n + (edit ? '\u000e'.ToString() : "");
			int[] size = font.MeasureString(text);
			OpenGL.DrawButton(OptionsManager.Instance.Width / 2 - 100, 5, OptionsManager.Instance.Width / 2 + 100, 35, colour3);
			// The text is drawn in black at four one-pixel offsets and then in white on top,
			// giving an outline; the labels below use the same pattern.
			Gl.glColor4f(0f, 0f, 0f, 1f);
			font.DrawString(OpenGL.Width / 2 - size[0] / 2 - 1, 20 + size[1] / 2, text);
			font.DrawString(OpenGL.Width / 2 - size[0] / 2 + 1, 20 + size[1] / 2, text);
			font.DrawString(OpenGL.Width / 2 - size[0] / 2, 20 + size[1] / 2 - 1, text);
			font.DrawString(OpenGL.Width / 2 - size[0] / 2, 20 + size[1] / 2 + 1, text);
			Gl.glColor4f(1f, 1f, 1f, 1f);
			font.DrawString(OpenGL.Width / 2 - size[0] / 2, 20 + size[1] / 2, text);
			Gl.glColor4f(1f, 1f, 1f, 1f);
			SpritesheetManager.Instance.GetSpriteSheet("gui").BlitSprite2D("gui", "cursor", 0, SDL.MouseX, SDL.MouseY);
			// For a hovered or dragged fielder, the label shows its name and the position name
			// from FindPosition, pinned so it does not run past the right or bottom edge. A
			// 120-pixel label at x 950 on a 1024-wide screen moves to 1023 - 120 = 903.
			if (hilight > 0)
			{
				float dx = parent.Fielder[hilight - 1].Position.X - Pitch.Instance.Position.X - PitchDescription.PITCH_WIDTH / 2;
				float dy = parent.Fielder[hilight - 1].Position.Y - Pitch.Instance.Position.Y - PitchDescription.PITCH_LENGTH / 2;
				for (radians = (float)Math.Atan2(dy, dx); radians < 0f; radians += (float)Math.PI * 2f)
				{
				}
				dx /= (float)Field.Instance.BoundaryRadiusW;
				dy /= (float)Field.Instance.BoundaryRadiusH;
				radius = (float)Math.Sqrt(dx * dx + dy * dy);
				angle = radians / ((float)Math.PI * 2f) * 360f;
				dist = radius;
				string label = parent.Fielder[hilight - 1].Name + " (" + parent.InningStatistics[parent.InningNumber].FindPosition(angle, dist) + ")";
				int labelX = OptionsManager.Instance.Width / 2 + (int)(dx * (float)halfWidth);
				int labelY = OptionsManager.Instance.Height / 2 + (int)(dy * (float)halfHeight);
				size = font.MeasureString(label);
				if (labelX + size[0] > OptionsManager.Instance.Width - 1)
				{
					labelX = OptionsManager.Instance.Width - 1 - size[0];
				}
				if (labelY + size[1] > OptionsManager.Instance.Height - 1)
				{
					labelY = OptionsManager.Instance.Height - 1 - size[1];
				}
				Gl.glColor4f(0f, 0f, 0f, 1f);
				font.DrawString(labelX - 1, labelY, label);
				font.DrawString(labelX + 1, labelY, label);
				font.DrawString(labelX, labelY - 1, label);
				font.DrawString(labelX, labelY + 1, label);
				Gl.glColor4f(1f, 1f, 1f, 1f);
				font.DrawString(labelX, labelY, label);
			}
			else if (hilight == 0)
			{
				Gl.glColor4f(0f, 0f, 0f, 1f);
				font.DrawString(SDL.MouseX - 1, SDL.MouseY, "keeper");
				font.DrawString(SDL.MouseX + 1, SDL.MouseY, "keeper");
				font.DrawString(SDL.MouseX, SDL.MouseY - 1, "keeper");
				font.DrawString(SDL.MouseX, SDL.MouseY + 1, "keeper");
				Gl.glColor4f(1f, 1f, 1f, 1f);
				font.DrawString(SDL.MouseX, SDL.MouseY, "keeper");
			}
			// The fade-in runs once, on the first frame drawn with the editor on top.
			if (faded)
			{
				faded = false;
				ModalRenderFadeIn(120f);
			}
		}
	}
}
