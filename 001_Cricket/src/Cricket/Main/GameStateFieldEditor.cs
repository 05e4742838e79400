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
	public class GameStateFieldEditor : GameStateMenu
	{
		private List<MenuOption> option = new List<MenuOption>();

		private bool first = true;

		private float angle = -1f;

		private float dist = -1f;

		private int hilight;

		private string n = "";

		private string oldN = "";

		private int error = -1;

		private Colour c = new Colour(0.05f, 0.25f, 0.05f, 0.25f);

		private Colour c2 = new Colour(0.05f, 0.35f, 0.05f, 0.25f);

		private int fidx = -1;

		private Vector2D topLeft = new Vector2D();

		public bool faded = true;

		private bool edit;

		private Vector3D pp;

		private Vector2D click;

		private bool showScores;

		/// <summary>
		/// Returns the size of the angle between a1 and a2, folded into 0..π. Because the absolute
		/// value is taken first, the result is never negative. For example, a1 = 3 and a2 = -3
		/// gives 6, which wraps to 6 - 2π ≈ -0.283 and is returned as 0.283.
		/// </summary>
		public float Diff(float a1, float a2)
		{
			float num = Math.Abs(a1 - a2);
			while (num < -(float)Math.PI)
			{
				num += (float)Math.PI * 2f;
			}
			while (num > (float)Math.PI)
			{
				num -= (float)Math.PI * 2f;
			}
			return Math.Abs(num);
		}

		public GameStateFieldEditor()
		{
			hilight = -1;
			base.ao = true;
			n = "CUSTOM";
			oldN = "CUSTOM";
			fidx = -1;
		}

		/// <summary>
		/// Mirrors every fielder across the pitch's lengthwise centre line using x' = 2·centre - x,
		/// and makes the mirrored spot the new OriginalPosition. For example, with the centre at
		/// 100, x = 80 becomes 120. Running it twice gives back the starting X, which the
		/// left-hander paths below depend on.
		/// </summary>
		private void FixField()
		{
			for (int i = 0; i < parent.Fielders; i++)
			{
				float num = Pitch.Instance.Position.X + PitchDescription.PITCH_WIDTH / 2 - parent.Fielder[i].Position.X;
				parent.Fielder[i].Position.X = Pitch.Instance.Position.X + PitchDescription.PITCH_WIDTH / 2 + num;
				parent.Fielder[i].OriginalPosition = parent.Fielder[i].Position.Copy();
			}
		}

		/// <summary>
		/// Rebuilds every button from the current index, the CloneField mode and the showScores
		/// flag. Call it again after any of these change, or the labels and disabled states go
		/// stale.
		/// </summary>
		private void CreateMenu()
		{
			option = new List<MenuOption>();
			option.Add(new MenuOptionImage(OptionsManager.Instance.Width / 2 - 135, 5, OptionsManager.Instance.Width / 2 - 105, 35, 0, FieldSettingManager.Instance.Index == 0, "gui", "gui", "prev"));
			option.Add(new MenuOptionImage(OptionsManager.Instance.Width / 2 + 105, 5, OptionsManager.Instance.Width / 2 + 135, 35, 1, FieldSettingManager.Instance.Index == FieldSettingManager.Instance.List.Count - 1, "gui", "gui", "next"));
			string text = "";
			// The mode button's label follows CloneField. Values 0, 1 and 2 map to ADVANCED,
			// SIMPLE and INTERM, and any other value leaves the label empty.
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
			option.Add(new MenuOption(OptionsManager.Instance.Width / 2 + 38, OptionsManager.Instance.Height - 35, OptionsManager.Instance.Width / 2 + 88, OptionsManager.Instance.Height - 5, text, 10));
			option.Add(new MenuOption(OptionsManager.Instance.Width / 2 + 38, OptionsManager.Instance.Height - 35, OptionsManager.Instance.Width / 2 + 88, OptionsManager.Instance.Height - 5, "AUTO", 9));
			option.Add(new MenuOption(OptionsManager.Instance.Width / 2 + 38, OptionsManager.Instance.Height - 35, OptionsManager.Instance.Width / 2 + 88, OptionsManager.Instance.Height - 5, "OK", 3));
			option.Add(new MenuOption(OptionsManager.Instance.Width / 2 + 38, OptionsManager.Instance.Height - 35, OptionsManager.Instance.Width / 2 + 88, OptionsManager.Instance.Height - 5, "CANCEL", 6));
			option.Add(new MenuOption(OptionsManager.Instance.Width / 2 + 38, OptionsManager.Instance.Height - 35, OptionsManager.Instance.Width / 2 + 88, OptionsManager.Instance.Height - 5, "UNDO", 7));
			option.Add(new MenuOption(OptionsManager.Instance.Width / 2 - 17, OptionsManager.Instance.Height - 35, OptionsManager.Instance.Width / 2 + 33, OptionsManager.Instance.Height - 5, "SAVE", 2));
			option.Add(new MenuOption(OptionsManager.Instance.Width / 2 - 52, OptionsManager.Instance.Height - 35, OptionsManager.Instance.Width / 2 - 2, OptionsManager.Instance.Height - 5, "ERASE", 5));
			option.Add(new MenuOption(OptionsManager.Instance.Width / 2 - 52, OptionsManager.Instance.Height - 35, OptionsManager.Instance.Width / 2 - 2, OptionsManager.Instance.Height - 5, (!showScores) ? "NO DETAIL" : "DETAIL", 8));
			// Buttons from index 2 on share one centred row, 70 pixels wide and 75 apart. With 11
			// options the row spans 8·75 + 70 = 670 pixels, starting at Width/2 - 335. The prev
			// and next arrows (indices 0 and 1) keep their own positions.
			int num = (option.Count - 3) * 75 + 70;
			int num2 = OpenGL.Width / 2 - num / 2;
			for (int i = 2; i < option.Count; i++)
			{
				option[i].x1 = num2;
				option[i].x2 = num2 + 70;
				num2 += 75;
			}
		}

		public override void ProcessInput(float ms)
		{
			// ao marks the first input frame after construction. The menu is built here, not in
			// the constructor, because it reads parent, which is not available until then.
			if (base.ao)
			{
				base.ao = false;
				CreateMenu();
			}
			// pp is the pitch centre. Saved layouts and drag maths measure from it. The drag code
			// shifts it temporarily and must restore it.
			pp = Pitch.Instance.Position.Copy();
			pp.X += PitchDescription.PITCH_WIDTH / 2;
			pp.Y += PitchDescription.PITCH_LENGTH / 2;
			option[0].Disabled = (FieldSettingManager.Instance.Index == 0);
			option[1].Disabled = (FieldSettingManager.Instance.Index == FieldSettingManager.Instance.List.Count - 1);
			for (int i = 2; i < option.Count; i++)
			{
				option[i].Disabled = false;
			}
			// While the name is being edited, every button is disabled and no fielder can be
			// picked. Input goes only to the name text.
			if (edit)
			{
				hilight = -1;
				for (int j = 0; j < option.Count; j++)
				{
					option[j].Disabled = true;
				}
				// Key 13 commits the name, but only if it is non-empty. The name is written into
				// the list entry only when a stored layout is selected (fidx != -1). Otherwise
				// only n changes.
				if (SDL.Key(13) && n.Length > 0)
				{
					if (fidx != -1)
					{
						FieldSettingManager.Instance.List[FieldSettingManager.Instance.Index].Name = n;
					}
					edit = false;
					// Waits for the key to be released so that one press commits once, instead of
					// on every frame it is held.
					while (SDL.KeyPressed)
					{
						SDL.Update();
					}
				}
				else if (SDL.Key(8))
				{
					if (n.Length > 0)
					{
						n = n.Remove(n.Length - 1);
					}
					// Waits for backspace to be released, so holding it deletes one character, not
					// one per frame.
					while (SDL.Key(8))
					{
						SDL.Update();
					}
				}
				else
				{
					char c = (char)SDL.KeyPress;
					// Only letters, space and comma are accepted into a layout name.
					if ((c >= 'a' && c <= 'z') || (c >= 'A' && c <= 'Z') || c == ' ' || c == ',')
					{
						n += (char)SDL.KeyPress;
					}
					while (SDL.KeyPressed)
					{
						SDL.Update();
					}
				}
				CreateMenu();
				return;
			}
			// On the first normal frame, fielders go back to their reset spots and the layout list
			// is reloaded from disk. An out-of-range stored index is then clamped to 0.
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
			base.aq = -1;
			// When buttons overlap, the last one in list order under the mouse wins aq.
			for (int l = 0; l < option.Count; l++)
			{
				if (option[l].MouseOver(SDL.MouseX, SDL.MouseY))
				{
					base.aq = option[l].Index;
				}
			}
			// Releasing the button ends any drag. Clearing click makes the next drag capture a
			// fresh grab offset.
			if (!SDL.LeftButton)
			{
				hilight = -1;
				click = null;
			}
			int facing = parent.InningStatistics[parent.InningNumber].Facing;
			if (SDL.LeftButton && !SDL.OldLeftButton)
			{
				// A click on the name box at the top centre enters name-edit mode.
				if (SDL.MouseX > OptionsManager.Instance.Width / 2 - 100 && SDL.MouseX <= OptionsManager.Instance.Width / 2 + 100 && SDL.MouseY >= 5 && SDL.MouseY <= 35)
				{
					edit = true;
				}
				switch (base.aq)
				{
				// AUTO rebuilds the field through the delivery screen's SetField. The result is an
				// unnamed CUSTOM layout, so fidx goes back to -1.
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
				// Steps to the previous stored layout. Stored positions are (angle in degrees,
				// radius as a fraction of the boundary), and here they are turned back into X/Y
				// using BoundarySizeW and BoundarySizeH.
				case 0:
				{
					FieldSettingManager.Instance.Index--;
					fidx = FieldSettingManager.Instance.Index;
					if (FieldSettingManager.Instance.Valid)
					{
						for (int i = 0; i < parent.Fielders; i++)
						{
							float num = FieldSettingManager.Instance.List[FieldSettingManager.Instance.Index].Position[i].X / 360f * (float)Math.PI * 2f;
							float num2 = FieldSettingManager.Instance.List[FieldSettingManager.Instance.Index].Position[i].Y;
							string text = parent.InningStatistics[parent.InningNumber].FindPosition(num, num2);
							// Against a spin bowler, any position whose name contains "slip" is
							// pulled in to a quarter of its stored radius.
							if (text.ToLower().IndexOf("slip") != -1 && PlayerDescriptionManager.Instance.ActiveBowlerDescription.Type.ToString().ToLower().IndexOf("spin") != -1)
							{
								num2 /= 4f;
							}
							parent.Fielder[i].Position.X = (float)Math.Cos(num) * num2 * Pitch.Instance.Description.BoundarySizeW;
							parent.Fielder[i].Position.Y = (float)Math.Sin(num) * num2 * Pitch.Instance.Description.BoundarySizeH;
						}
						// In ADVANCED mode, layouts are applied mirrored for a left-handed batsman
						// on strike.
						if (parent.InningStatistics[parent.InningNumber].CloneField == 0 && PlayerDescriptionManager.Instance.List[parent.Batsman[parent.InningStatistics[parent.InningNumber].Facing].Name].BattingHand == PlayerDescription.HandType.Left)
						{
							FixField();
						}
					}
					n = FieldSettingManager.Instance.List[FieldSettingManager.Instance.Index].Name;
					oldN = FieldSettingManager.Instance.List[FieldSettingManager.Instance.Index].Name;
					// Marks the field as set for the active batsman, adding the key first if it is
					// missing.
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
					// Starting from an unnamed field (fidx = -1), "next" jumps to the first stored
					// layout instead of stepping.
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
							float num3 = FieldSettingManager.Instance.List[FieldSettingManager.Instance.Index].Position[m].X / 360f * (float)Math.PI * 2f;
							float num4 = FieldSettingManager.Instance.List[FieldSettingManager.Instance.Index].Position[m].Y;
							string text2 = parent.InningStatistics[parent.InningNumber].FindPosition(num3, num4);
							if (text2.ToLower().IndexOf("slip") != -1 && PlayerDescriptionManager.Instance.ActiveBowlerDescription.Type.ToString().ToLower().IndexOf("spin") != -1)
							{
								num4 /= 4f;
							}
							parent.Fielder[m].Position.X = (float)Math.Cos(num3) * num4 * Pitch.Instance.Description.BoundarySizeW;
							parent.Fielder[m].Position.Y = (float)Math.Sin(num3) * num4 * Pitch.Instance.Description.BoundarySizeH;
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
				// case-sensitive). Either way, the current positions are then written into the
				// entry at the current index and the file is rewritten.
				case 2:
				{
					bool flag = false;
					for (int num5 = 0; num5 < FieldSettingManager.Instance.List.Count; num5++)
					{
						if (FieldSettingManager.Instance.List[num5].Name.CompareTo(n) == 0)
						{
							flag = true;
							break;
						}
					}
					if (!flag)
					{
						FieldSetting fieldSetting = new FieldSetting();
						fieldSetting.Name = n;
						for (int num6 = 0; num6 < parent.Fielders; num6++)
						{
							// Converts a fielder to stored form, measured from the pitch centre.
							// For example, dx = 30 and dy = 40 with both boundary sizes at 100
							// gives an angle of 53.13° and a radius of 0.5.
							float num7 = (float)Math.Atan2(parent.Fielder[num6].Position.Y - pp.Y, parent.Fielder[num6].Position.X - pp.X) / ((float)Math.PI * 2f) * 360f;
							float num8 = (parent.Fielder[num6].Position.X - pp.X) / Pitch.Instance.Description.BoundarySizeW;
							float num9 = (parent.Fielder[num6].Position.Y - pp.Y) / Pitch.Instance.Description.BoundarySizeH;
							float num10 = (float)Math.Sqrt(num8 * num8 + num9 * num9);
							fieldSetting.Position.Add(new Vector3D(num7, num10, 0f));
						}
						FieldSettingManager.Instance.List.Add(fieldSetting);
						FieldSettingManager.Instance.Index = FieldSettingManager.Instance.List.Count - 1;
					}
					for (int num11 = 0; num11 < parent.Fielders; num11++)
					{
						float num12 = (float)Math.Atan2(parent.Fielder[num11].Position.Y - pp.Y, parent.Fielder[num11].Position.X - pp.X) / ((float)Math.PI * 2f) * 360f;
						float num13 = (parent.Fielder[num11].Position.X - pp.X) / Pitch.Instance.Description.BoundarySizeW;
						float num14 = (parent.Fielder[num11].Position.Y - pp.Y) / Pitch.Instance.Description.BoundarySizeH;
						float num15 = (float)Math.Sqrt(num13 * num13 + num14 * num14);
						FieldSettingManager.Instance.List[FieldSettingManager.Instance.Index].Position[num11] = new Vector3D(num12, num15, 0f);
					}
					FieldSettingManager.Instance.Save(".\\data\\fields.bdb");
					break;
				}
				// OK records the field. In SIMPLE mode it goes to one list per innings. In INTERM
				// mode it goes to one list per bowler. In ADVANCED mode it goes to a list per
				// bowler and per batsman. The screen then closes.
				case 3:
				{
					// Position writes are skipped only when a stored index is selected but the
					// manager reports it as not Valid. The state still closes in that case.
					if (FieldSettingManager.Instance.Valid || fidx == -1)
					{
						if (fidx != -1)
						{
							for (int num16 = 0; num16 < parent.Fielders; num16++)
							{
								float num17 = (float)Math.Atan2(parent.Fielder[num16].Position.Y - pp.Y, parent.Fielder[num16].Position.X - pp.X) / ((float)Math.PI * 2f) * 360f;
								float num18 = (parent.Fielder[num16].Position.X - pp.X) / Pitch.Instance.Description.BoundarySizeW;
								float num19 = (parent.Fielder[num16].Position.Y - pp.Y) / Pitch.Instance.Description.BoundarySizeH;
								float num20 = (float)Math.Sqrt(num18 * num18 + num19 * num19);
								FieldSettingManager.Instance.List[FieldSettingManager.Instance.Index].Position[num16] = new Vector3D(num17, num20, 0f);
							}
						}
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
							// For a left-hander, the field is mirrored before recording and
							// mirrored back afterwards. The stored lists are therefore always in
							// right-handed orientation, while the fielders on screen keep their
							// mirrored spots. OriginalPosition ends up mirrored twice, so it
							// matches what is shown.
							bool flag2 = PlayerDescriptionManager.Instance.List[parent.Batsman[facing].Name].BattingHand == PlayerDescription.HandType.Right;
							if (flag2)
							{
								for (int num21 = 0; num21 < parent.Fielders; num21++)
								{
									parent.Fielder[num21].OriginalPosition = parent.Fielder[num21].Position.Copy();
									if (parent.InningStatistics[parent.InningNumber].CloneField == 1)
									{
										parent.InningStatistics[parent.InningNumber].SimpleField.Add(parent.Fielder[num21].Position.Copy());
									}
									else
									{
										parent.InningStatistics[parent.InningNumber].IntermField[parent.Bowler.Name].Add(parent.Fielder[num21].Position.Copy());
									}
								}
							}
							else
							{
								FixField();
								for (int num22 = 0; num22 < parent.Fielders; num22++)
								{
									if (parent.InningStatistics[parent.InningNumber].CloneField == 1)
									{
										parent.InningStatistics[parent.InningNumber].SimpleField.Add(parent.Fielder[num22].Position.Copy());
									}
									else
									{
										parent.InningStatistics[parent.InningNumber].IntermField[parent.Bowler.Name].Add(parent.Fielder[num22].Position.Copy());
									}
									parent.Fielder[num22].OriginalPosition = parent.Fielder[num22].Position.Copy();
								}
								FixField();
							}
						}
						else
						{
							// Replaces the whole list for this bowler and batsman, so positions
							// from an earlier set are not appended to.
							if (!parent.InningStatistics[parent.InningNumber].Bowler[parent.Bowler.Name].Field.ContainsKey(parent.Batsman[facing].Name))
							{
								parent.InningStatistics[parent.InningNumber].Bowler[parent.Bowler.Name].Field.Add(parent.Batsman[facing].Name, new List<Vector3D>());
							}
							parent.InningStatistics[parent.InningNumber].Bowler[parent.Bowler.Name].Field[parent.Batsman[facing].Name] = new List<Vector3D>();
							for (int num23 = 0; num23 < parent.Fielders; num23++)
							{
								parent.Fielder[num23].OriginalPosition = parent.Fielder[num23].Position.Copy();
								parent.InningStatistics[parent.InningNumber].Bowler[parent.Bowler.Name].Field[parent.Batsman[facing].Name].Add(parent.Fielder[num23].Position.Copy());
							}
						}
					}
					if (!parent.FieldSet.ContainsKey(PlayerDescriptionManager.Instance.ActiveBatsman))
					{
						parent.FieldSet.Add(PlayerDescriptionManager.Instance.ActiveBatsman, value: false);
					}
					parent.FieldSet[PlayerDescriptionManager.Instance.ActiveBatsman] = true;
					// LastHand records which hand the field was set for. CANCEL and UNDO compare
					// against it to decide whether to mirror.
					parent.LastHand = PlayerDescriptionManager.Instance.List[parent.Batsman[parent.InningStatistics[parent.InningNumber].Facing].Name].BattingHand;
					ModalRenderFadeOut(120f);
					parent.RemoveState();
					return;
				}
				// CANCEL restores the positions from the last confirmed field. If the striker's
				// hand differs from LastHand, the restored positions are reflected across the
				// pitch centre line.
				case 6:
				{
					for (int k = 0; k < parent.Fielders; k++)
					{
						parent.Fielder[k].Position = parent.Fielder[k].OriginalPosition.Copy();
						if (parent.LastHand != PlayerDescriptionManager.Instance.List[parent.Batsman[parent.InningStatistics[parent.InningNumber].Facing].Name].BattingHand)
						{
							float num24 = Pitch.Instance.Position.X + PitchDescription.PITCH_WIDTH / 2 - parent.Fielder[k].Position.X;
							parent.Fielder[k].Position.X = Pitch.Instance.Position.X + PitchDescription.PITCH_WIDTH / 2 + num24;
						}
					}
					ModalRenderFadeOut(120f);
					parent.RemoveState();
					return;
				}
				case 8:
				{
					showScores = !showScores;
					CreateMenu();
					break;
				}
				// UNDO reloads the selected named entry from the file, then restores fielders the
				// same way CANCEL does, but leaves the screen open.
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
							float num25 = Pitch.Instance.Position.X + PitchDescription.PITCH_WIDTH / 2 - parent.Fielder[l].Position.X;
							parent.Fielder[l].Position.X = Pitch.Instance.Position.X + PitchDescription.PITCH_WIDTH / 2 + num25;
						}
					}
					return;
				}
				case 4:
				{
					// Adds a layout auto-named USER-DEFINED plus the list count (for example,
					// USER-DEFINED7 when 7 layouts exist) and selects it.
					FieldSetting fieldSetting = new FieldSetting();
					fieldSetting.Name = "USER-DEFINED" + FieldSettingManager.Instance.List.Count;
					for (int num26 = 0; num26 < parent.Fielders; num26++)
					{
						float num27 = (float)Math.Atan2(parent.Fielder[num26].Position.Y - pp.Y, parent.Fielder[num26].Position.X - pp.X) / ((float)Math.PI * 2f) * 360f;
						float num28 = (parent.Fielder[num26].Position.X - pp.X) / Pitch.Instance.Description.BoundarySizeW;
						float num29 = (parent.Fielder[num26].Position.Y - pp.Y) / Pitch.Instance.Description.BoundarySizeH;
						float num30 = (float)Math.Sqrt(num28 * num28 + num29 * num29);
						fieldSetting.Position.Add(new Vector3D(num27, num30, 0f));
					}
					FieldSettingManager.Instance.List.Add(fieldSetting);
					FieldSettingManager.Instance.Index = FieldSettingManager.Instance.List.Count - 1;
					if (FieldSettingManager.Instance.Valid)
					{
						for (int num31 = 0; num31 < parent.Fielders; num31++)
						{
							float num32 = (float)Math.Atan2(parent.Fielder[num31].Position.Y - pp.Y, parent.Fielder[num31].Position.X - pp.X) / ((float)Math.PI * 2f) * 360f;
							float num33 = (parent.Fielder[num31].Position.X - pp.X) / Pitch.Instance.Description.BoundarySizeW;
							float num34 = (parent.Fielder[num31].Position.Y - pp.Y) / Pitch.Instance.Description.BoundarySizeH;
							float num35 = (float)Math.Sqrt(num33 * num33 + num34 * num34);
							FieldSettingManager.Instance.List[FieldSettingManager.Instance.Index].Position[num31] = new Vector3D(num32, num35, 0f);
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
				// ERASE always leaves at least one layout. After a removal the index moves back
				// one, unless it was already 0.
				case 5:
				{
					if (FieldSettingManager.Instance.List.Count > 1)
					{
						FieldSettingManager.Instance.List.RemoveAt(FieldSettingManager.Instance.Index);
						if (FieldSettingManager.Instance.Index > 0)
						{
							FieldSettingManager.Instance.Index--;
						}
						if (FieldSettingManager.Instance.Valid)
						{
							for (int fi = 0; fi < parent.Fielders; fi++)
							{
								float num36 = (float)Math.Atan2(parent.Fielder[fi].Position.Y - pp.Y, parent.Fielder[fi].Position.X - pp.X) / ((float)Math.PI * 2f) * 360f;
								float num37 = (parent.Fielder[fi].Position.X - pp.X) / Pitch.Instance.Description.BoundarySizeW;
								float num38 = (parent.Fielder[fi].Position.Y - pp.Y) / Pitch.Instance.Description.BoundarySizeH;
								float num39 = (float)Math.Sqrt(num37 * num37 + num38 * num38);
								FieldSettingManager.Instance.List[FieldSettingManager.Instance.Index].Position[fi] = new Vector3D(num36, num39, 0f);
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
				case 10:
				{
					// Cycles the mode 0 → 1 → 2 → 0, rebuilds the automatic field, and records it
					// for the new mode with the same left-hander mirroring as OK.
					parent.InningStatistics[parent.InningNumber].CloneField = (parent.InningStatistics[parent.InningNumber].CloneField + 1) % 3;
					GameStateChooseDelivery gameStateChooseDelivery = new GameStateChooseDelivery();
					gameStateChooseDelivery.Parent = Parent;
					gameStateChooseDelivery.SetField();
					fidx = -1;
					n = "CUSTOM";
					if (parent.InningStatistics[parent.InningNumber].CloneField == 0)
					{
						if (!parent.InningStatistics[parent.InningNumber].Bowler[parent.Bowler.Name].Field.ContainsKey(parent.Batsman[facing].Name))
						{
							parent.InningStatistics[parent.InningNumber].Bowler[parent.Bowler.Name].Field.Add(parent.Batsman[facing].Name, new List<Vector3D>());
						}
						parent.InningStatistics[parent.InningNumber].Bowler[parent.Bowler.Name].Field[parent.Batsman[facing].Name] = new List<Vector3D>();
						for (int num53 = 0; num53 < parent.Fielders; num53++)
						{
							parent.Fielder[num53].OriginalPosition = parent.Fielder[num53].Position.Copy();
							parent.InningStatistics[parent.InningNumber].Bowler[parent.Bowler.Name].Field[parent.Batsman[facing].Name].Add(parent.Fielder[num53].Position.Copy());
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
					bool flag3 = PlayerDescriptionManager.Instance.List[parent.Batsman[facing].Name].BattingHand == PlayerDescription.HandType.Right;
					if (flag3)
					{
						for (int num40 = 0; num40 < parent.Fielders; num40++)
						{
							parent.Fielder[num40].OriginalPosition = parent.Fielder[num40].Position.Copy();
							if (parent.InningStatistics[parent.InningNumber].CloneField == 1)
							{
								parent.InningStatistics[parent.InningNumber].SimpleField.Add(parent.Fielder[num40].Position.Copy());
							}
							else
							{
								parent.InningStatistics[parent.InningNumber].IntermField[parent.Bowler.Name].Add(parent.Fielder[num40].Position.Copy());
							}
						}
					}
					else
					{
						FixField();
						for (int num41 = 0; num41 < parent.Fielders; num41++)
						{
							if (parent.InningStatistics[parent.InningNumber].CloneField == 1)
							{
								parent.InningStatistics[parent.InningNumber].SimpleField.Add(parent.Fielder[num41].Position.Copy());
							}
							else
							{
								parent.InningStatistics[parent.InningNumber].IntermField[parent.Bowler.Name].Add(parent.Fielder[num41].Position.Copy());
							}
							parent.Fielder[num41].OriginalPosition = parent.Fielder[num41].Position.Copy();
						}
						FixField();
					}
					CreateMenu();
					break;
				}
				}
			}
			if (hilight != -1 && SDL.LeftButton)
			{
				// Index 0 is the wicket keeper. It can be hovered but never dragged.
				if (hilight == 0)
				{
					return;
				}
				if (click == null)
				{
					click = new Vector2D(SDL.MouseX, SDL.MouseY);
				}
				// The grab offset (click - topLeft) keeps the marker under the same point of the
				// cursor during the drag, instead of jumping its base to the mouse.
				float num42 = -(OptionsManager.Instance.Width / 2 - (SDL.MouseX - (click.X - topLeft.X)));
				float num43 = -(OptionsManager.Instance.Height / 2 - (SDL.MouseY - (click.Y - topLeft.Y)));
				// Screen offset is made relative to the drawn ellipse: half-width (Width-20)/2 and
				// half-height (Height-90)/2. num46 is the elliptical radius, and num47 and num48
				// are the plain distance over each half-axis.
				float num44 = num42 / ((OptionsManager.Instance.Width - 20) / 2);
				float num45 = num43 / ((OptionsManager.Instance.Height - 90) / 2);
				float num46 = (float)Math.Sqrt(num44 * num44 + num45 * num45);
				float num47 = (float)Math.Sqrt(num42 * num42 + num43 * num43) / ((OptionsManager.Instance.Height - 90) / 2);
				float num48 = (float)Math.Sqrt(num42 * num42 + num43 * num43) / ((OptionsManager.Instance.Width - 20) / 2);
				float num49 = (float)Math.Atan2(num43, num42);
				if (num49 < 0f)
				{
					num49 += (float)Math.PI * 2f;
				}
				angle = num49 / ((float)Math.PI * 2f) * 360f;
				// Radii are capped at 0.975 so a dragged fielder stays just inside the boundary.
				if (num46 > 0.975f)
				{
					num46 = 0.975f;
				}
				dist = num46;
				if (num48 > 0.975f)
				{
					num48 = 0.975f;
				}
				if (num47 > 0.975f)
				{
					num47 = 0.975f;
				}
				float num50 = angle;
				float num51 = pp.X + (float)Math.Cos(num50 / 180f * Math.PI) * Math.Abs(num48) * (float)Field.Instance.BoundaryRadiusW;
				float num52 = pp.Y + (float)Math.Sin(num50 / 180f * Math.PI) * Math.Abs(num47) * (float)Field.Instance.BoundaryRadiusH;
				// Moves pp to the pitch's corner for the overlap test below. It is moved back
				// after the test.
				pp.X -= PitchDescription.PITCH_WIDTH / 2;
				pp.Y -= PitchDescription.PITCH_LENGTH / 2;
				// A drop within 15 units of the pitch rectangle is pushed out to the nearest
				// outside corner, 15 units beyond the pitch on both axes.
				if (num51 >= pp.X - 15f && num51 <= pp.X + (float)PitchDescription.PITCH_WIDTH + 15f && num52 >= pp.Y - 15f && num52 <= pp.Y + (float)PitchDescription.PITCH_LENGTH + 15f)
				{
					if (num51 > pp.X + PitchDescription.PITCH_WIDTH / 2)
					{
						num51 = pp.X + (float)PitchDescription.PITCH_WIDTH + 15f;
					}
					if (num51 <= pp.X + PitchDescription.PITCH_WIDTH / 2)
					{
						num51 = pp.X - 15f;
					}
					if (num52 > pp.Y + PitchDescription.PITCH_LENGTH / 2)
					{
						num52 = pp.Y + (float)PitchDescription.PITCH_LENGTH + 15f;
					}
					if (num52 <= pp.Y + PitchDescription.PITCH_LENGTH / 2)
					{
						num52 = pp.Y - 15f;
					}
				}
				pp.X += PitchDescription.PITCH_WIDTH / 2;
				pp.Y += PitchDescription.PITCH_LENGTH / 2;
				parent.Fielder[hilight - 1].Position = new Vector3D(num51, num52, 0f);
				// Any manual move turns the field into an unnamed CUSTOM layout.
				fidx = -1;
				n = "CUSTOM";
			}
		}

		/// <summary>
		/// Tests whether a point lies in an axis-aligned ellipse with half-axes w and h centred at
		/// (ex, ey). Points on the edge count as inside. w or h equal to zero divides by zero.
		/// </summary>
		public bool IsPointInsideEllipse(float px, float py, float w, float h, float ex, float ey)
		{
			float num = px - ex;
			float num2 = py - ey;
			return num * num / (w * w) + num2 * num2 / (h * h) <= 1f;
		}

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
			int num = (OptionsManager.Instance.Height - 90) / 2;
			int num2 = (OptionsManager.Instance.Width - 20) / 2;
			// Keeps the field ellipse no flatter than 9:16 by narrowing its half-width. For
			// example, a 1300x690 window gives half-axes 640 and 300. Since 300/640 < 0.5625, the
			// half-width becomes 300·16/9 = 533.
			if ((float)num / (float)num2 < 0.5625f)
			{
				num2 = (int)((float)(num * 16) / 9f);
			}
			Colour color = new Colour(0f, 0.25f, 0f, 0.5f);
			OpenGL.DrawFilledCircle(OptionsManager.Instance.Width / 2, OptionsManager.Instance.Height / 2, num2, num, color, 32);
			OpenGL.DrawFilledCircle(OptionsManager.Instance.Width / 2, OptionsManager.Instance.Height / 2, num2 / 2, num / 2, c2, 32);
			Gl.glLineWidth(2f);
			OpenGL.DrawEllipse(OptionsManager.Instance.Width / 2, OptionsManager.Instance.Height / 2, num2, num, Colour.White, 32);
			OpenGL.DrawEllipse(OptionsManager.Instance.Width / 2, OptionsManager.Instance.Height / 2, num2 / 2, num / 2, Colour.Grey, 32);
			Gl.glLineWidth(1f);
			int x2 = 0;
			int y = 0;
			float num3 = 0f;
			float num4 = 0f;
			color = new Colour(0.95f, 0.5f, 0.5f, 1f);
			int num5 = (int)(Pitch.Instance.Position.X / (float)Field.Instance.BoundaryRadiusW * (float)num2);
			int num6 = (int)(Pitch.Instance.Position.Y / (float)Field.Instance.BoundaryRadiusH * (float)num);
			int num7 = (int)((Pitch.Instance.Position.X + (float)PitchDescription.PITCH_WIDTH) / (float)Field.Instance.BoundaryRadiusW * (float)num2);
			int num8 = (int)((Pitch.Instance.Position.Y + (float)PitchDescription.PITCH_LENGTH) / (float)Field.Instance.BoundaryRadiusH * (float)num);
			// The pitch sprite is placed in field coordinates scaled to the ellipse. The
			// translation is undone straight after, so later drawing stays in screen space.
			Gl.glTranslatef(OptionsManager.Instance.Width / 2, OptionsManager.Instance.Height / 2, 0f);
			SpritesheetManager.Instance.GetSpriteSheet("pitch").BlitSpriteScale2D("pitch", "base", 0, num5, num6, num7 - num5 + 1, num8 - num6 + 1);
			Gl.glTranslatef(-(OptionsManager.Instance.Width / 2), -(OptionsManager.Instance.Height / 2), 0f);
			int facing = parent.InningStatistics[parent.InningNumber].Facing;
			string name = parent.Batsman[facing].Name;
			BatsmanStatistics batsmanStatistics = parent.InningStatistics[parent.InningNumber].Batsman[name];
			float num9 = 0f;
			foreach (string key in batsmanStatistics.RunsScored.Keys)
			{
				if ((float)batsmanStatistics.RunsScored[key] > num9)
				{
					num9 = batsmanStatistics.RunsScored[key];
				}
			}
			if (batsmanStatistics != null && batsmanStatistics.RunsScored != null && showScores)
			{
				foreach (int key2 in batsmanStatistics.ScoringShots.Keys)
				{
					for (int i = 0; i < batsmanStatistics.ScoringShots[key2].Count; i++)
					{
						float num10 = batsmanStatistics.ScoringShots[key2][i][0].X - batsmanStatistics.ScoringShots[key2][i][batsmanStatistics.ScoringShots[key2][i].Count - 1].X;
						float num11 = batsmanStatistics.ScoringShots[key2][i][0].Y - batsmanStatistics.ScoringShots[key2][i][batsmanStatistics.ScoringShots[key2][i].Count - 1].Y;
						float a = (float)Math.Atan2(num11, num10);
						bool flag = false;
						for (int j = 0; j < batsmanStatistics.ScoringShots[key2].Count; j++)
						{
							if (i != j)
							{
								float x3 = batsmanStatistics.ScoringShots[key2][j][0].X - batsmanStatistics.ScoringShots[key2][j][batsmanStatistics.ScoringShots[key2][j].Count - 1].X;
								float y2 = batsmanStatistics.ScoringShots[key2][j][0].Y - batsmanStatistics.ScoringShots[key2][j][batsmanStatistics.ScoringShots[key2][j].Count - 1].Y;
								float a2 = (float)Math.Atan2(y2, x3);
								// Diff never returns a negative value, so this test never passes
								// and flag stays false.
								if (Diff(a, a2) < 0.0)
								{
									flag = true;
									break;
								}
							}
						}
						if (!flag)
						{
							float num12 = batsmanStatistics.ScoringShots[key2][i][0].X;
							float num13 = batsmanStatistics.ScoringShots[key2][i][0].Y;
							float num14 = batsmanStatistics.ScoringShots[key2][i][batsmanStatistics.ScoringShots[key2][i].Count - 1].X;
							float num15 = batsmanStatistics.ScoringShots[key2][i][batsmanStatistics.ScoringShots[key2][i].Count - 1].Y;
							// Shot endpoints are scaled from field units to ellipse pixels, the
							// same way the markers are.
							num12 = num12 / (float)Field.Instance.BoundaryRadiusW * (float)num2;
							num13 = num13 / (float)Field.Instance.BoundaryRadiusH * (float)num;
							num14 = num14 / (float)Field.Instance.BoundaryRadiusW * (float)num2;
							num15 = num15 / (float)Field.Instance.BoundaryRadiusH * (float)num;
							color = new Colour(1f, 1f, 0f, 0.75f);
							Gl.glLineWidth(3f);
							OpenGL.DrawLine((int)num12, (int)num13, (int)num14, (int)num15, color);
							Gl.glLineWidth(1f);
						}
					}
				}
			}
			color = new Colour(0.95f, 0.5f, 0.5f, 1f);
			Gl.glColor4f(1f, 1f, 1f, 1f);
			float num16 = parent.WicketKeeper.Position.X - pp.X;
			float num17 = parent.WicketKeeper.Position.Y - pp.Y;
			num3 = (float)Math.Atan2(num17, num16);
			num4 = (float)Math.Sqrt(num16 * num16 + num17 * num17);
			x2 = OptionsManager.Instance.Width / 2 + (int)(Math.Cos((double)num3) * (double)num4 / (float)Field.Instance.BoundaryRadiusW * (double)num2);
			y = OptionsManager.Instance.Height / 2 + (int)(Math.Sin((double)num3) * (double)num4 / (float)Field.Instance.BoundaryRadiusH * (double)num);
			float num18 = SpritesheetManager.Instance.GetSpriteSheet("gui").Sprites["gui"].Animations["marker_red"].Frames[0].Width;
			float num19 = SpritesheetManager.Instance.GetSpriteSheet("gui").Sprites["gui"].Animations["marker_red"].Frames[0].Height;
			SpritesheetManager.Instance.GetSpriteSheet("gui").BlitSprite2DShadow("gui", "marker_red", 0, (float)x2 - num18 / 2f, (float)y - num19, TimeManager.Instance.Position.X, TimeManager.Instance.Position.Y, TimeManager.Instance.Position.Z);
			SpritesheetManager.Instance.GetSpriteSheet("gui").BlitSprite2D("gui", "marker_red", 0, (float)x2 - num18 / 2f, (float)y - num19);
			// The keeper is hovered only while the button is up, so a drag already in progress
			// keeps its fielder.
			if ((float)SDL.MouseX >= (float)x2 - num18 / 2f && (float)SDL.MouseX <= (float)x2 + num18 / 2f && SDL.MouseY >= y - num19 && SDL.MouseY <= y && !SDL.LeftButton)
			{
				hilight = 0;
			}
			// The default allows up to 4 fielders (or fewer if there are fewer) outside the inner
			// ring. A restriction applies when the over count falls inside its inclusive range
			// [0]..[1]. When ranges overlap, the later entry wins.
			int val = Math.Min(4, parent.Fielders);
			for (int k = 0; k < parent.FieldRestrictions.Count; k++)
			{
				if (parent.InningStatistics[parent.InningNumber].Over.Count >= parent.FieldRestrictions[k][0] && parent.InningStatistics[parent.InningNumber].Over.Count <= parent.FieldRestrictions[k][1])
				{
					val = parent.FieldRestrictions[k][2];
				}
			}
			int num20 = 0;
			// Shadows for all fielders are drawn in a pass before any marker, so no shadow falls
			// over another fielder's marker.
			for (int l = 0; l < parent.Fielders; l++)
			{
				float num21 = parent.Fielder[l].Position.X - Pitch.Instance.Position.X - PitchDescription.PITCH_WIDTH / 2;
				float num22 = parent.Fielder[l].Position.Y - Pitch.Instance.Position.Y - PitchDescription.PITCH_LENGTH / 2;
				num3 = (float)Math.Atan2(num22, num21);
				if (num3 < 0f)
				{
					num3 += (float)Math.PI * 2f;
				}
				num4 = (float)Math.Sqrt(num21 * num21 + num22 * num22);
				x2 = OptionsManager.Instance.Width / 2 + (int)(Math.Cos((double)num3) * (double)num4 / (float)Field.Instance.BoundaryRadiusW * (double)num2);
				y = OptionsManager.Instance.Height / 2 + (int)(Math.Sin((double)num3) * (double)num4 / (float)Field.Instance.BoundaryRadiusH * (double)num);
				num18 = SpritesheetManager.Instance.GetSpriteSheet("gui").Sprites["gui"].Animations["marker_gold"].Frames[0].Width;
				num19 = SpritesheetManager.Instance.GetSpriteSheet("gui").Sprites["gui"].Animations["marker_gold"].Frames[0].Height;
				SpritesheetManager.Instance.GetSpriteSheet("gui").BlitSprite2DShadow("gui", "marker_gold", 0, (float)x2 - num18 / 2f, (float)y - num19, TimeManager.Instance.Position.X, TimeManager.Instance.Position.Y, TimeManager.Instance.Position.Z);
			}
			int num23 = 0;
			int num24 = 0;
			// Enforces the leg-side limit. For a right-hander, positive X from the centre is
			// counted as leg side, and the sign is reversed for a left-hander. Fielders are taken
			// in index order, and once maxLegField have been counted, each further leg-side
			// fielder is reflected to the off side at 45% of the boundary radius.
			for (int m = 0; m < parent.Fielders; m++)
			{
				float num25 = parent.Fielder[m].Position.X - Pitch.Instance.Position.X - PitchDescription.PITCH_WIDTH / 2;
				float num26 = parent.Fielder[m].Position.Y - Pitch.Instance.Position.Y - PitchDescription.PITCH_LENGTH / 2;
				bool flag2 = PlayerDescriptionManager.Instance.List[parent.Batsman[facing].Name].BattingHand == PlayerDescription.HandType.Right;
				num3 = (float)Math.Atan2(num26, num25);
				while (num3 < 0f)
				{
					num3 += (float)Math.PI * 2f;
				}
				num25 /= (float)Field.Instance.BoundaryRadiusW;
				num26 /= (float)Field.Instance.BoundaryRadiusH;
				num4 = (float)Math.Sqrt(num25 * num25 + num26 * num26);
				if (flag2)
				{
					if (num25 > 0f)
					{
						if (num23 >= parent.maxLegField)
						{
							parent.Fielder[m].Position.X = Pitch.Instance.Position.X + PitchDescription.PITCH_WIDTH / 2 - (float)Math.Cos((double)num3) * 0.5f * 0.9f * (float)Field.Instance.BoundaryRadiusW;
							parent.Fielder[m].Position.Y = Pitch.Instance.Position.Y + PitchDescription.PITCH_LENGTH / 2 + (float)Math.Sin((double)num3) * 0.5f * 0.9f * (float)Field.Instance.BoundaryRadiusH;
							parent.Fielder[m].Position.Z = 0f;
							num24++;
						}
						else
						{
							num23++;
						}
					}
					else
					{
						num24++;
					}
				}
				else if (num25 > 0f)
				{
					num24++;
				}
				else if (num23 >= parent.maxLegField)
				{
					parent.Fielder[m].Position.X = Pitch.Instance.Position.X + PitchDescription.PITCH_WIDTH / 2 - (float)Math.Cos((double)num3) * 0.5f * 0.9f * (float)Field.Instance.BoundaryRadiusW;
					parent.Fielder[m].Position.Y = Pitch.Instance.Position.Y + PitchDescription.PITCH_LENGTH / 2 + (float)Math.Sin((double)num3) * 0.5f * 0.9f * (float)Field.Instance.BoundaryRadiusH;
					parent.Fielder[m].Position.Z = 0f;
					num24++;
				}
				else
				{
					num23++;
				}
			}
			// Enforces the ring limit in index order. A fielder outside the half-size ellipse,
			// once more than val are already outside it, is pulled in to 45% of the boundary on
			// the same angle. A fielder beyond the boundary is pulled to 90%.
			for (int num27 = 0; num27 < parent.Fielders; num27++)
			{
				float num28 = parent.Fielder[num27].Position.X - Pitch.Instance.Position.X - PitchDescription.PITCH_WIDTH / 2;
				float num29 = parent.Fielder[num27].Position.Y - Pitch.Instance.Position.Y - PitchDescription.PITCH_LENGTH / 2;
				for (num3 = (float)Math.Atan2(num29, num28); num3 < 0f; num3 += (float)Math.PI * 2f)
				{
				}
				num28 /= (float)Field.Instance.BoundaryRadiusW;
				num29 /= (float)Field.Instance.BoundaryRadiusH;
				num4 = (float)Math.Sqrt(num28 * num28 + num29 * num29);
				bool flag3 = false;
				if (!IsPointInsideEllipse(parent.Fielder[num27].Position.X, parent.Fielder[num27].Position.Y, (float)Field.Instance.BoundaryRadiusW * 0.5f, (float)Field.Instance.BoundaryRadiusH * 0.5f, Pitch.Instance.Position.X + PitchDescription.PITCH_WIDTH / 2, Pitch.Instance.Position.Y + PitchDescription.PITCH_LENGTH / 2))
				{
					num20++;
					flag3 = true;
				}
				bool flag4 = false;
				if (!IsPointInsideEllipse(parent.Fielder[num27].Position.X, parent.Fielder[num27].Position.Y, Field.Instance.BoundaryRadiusW, Field.Instance.BoundaryRadiusH, Pitch.Instance.Position.X + PitchDescription.PITCH_WIDTH / 2, Pitch.Instance.Position.Y + PitchDescription.PITCH_LENGTH / 2))
				{
					flag4 = true;
				}
				// num20 is counted before this test, so the first val fielders outside the ring
				// stay where they are and only later ones are moved.
				if (flag3 && num20 > val)
				{
					parent.Fielder[num27].Position.X = Pitch.Instance.Position.X + PitchDescription.PITCH_WIDTH / 2 + (float)Math.Cos((double)num3) * 0.5f * 0.9f * (float)Field.Instance.BoundaryRadiusW;
					parent.Fielder[num27].Position.Y = Pitch.Instance.Position.Y + PitchDescription.PITCH_LENGTH / 2 + (float)Math.Sin((double)num3) * 0.5f * 0.9f * (float)Field.Instance.BoundaryRadiusH;
					parent.Fielder[num27].Position.Z = 0f;
					if (fidx == -1)
					{
						n = "CUSTOM";
						oldN = "CUSTOM";
					}
				}
				else if (flag4)
				{
					parent.Fielder[num27].Position.X = Pitch.Instance.Position.X + PitchDescription.PITCH_WIDTH / 2 + (float)Math.Cos((double)num3) * 0.9f * (float)Field.Instance.BoundaryRadiusW;
					parent.Fielder[num27].Position.Y = Pitch.Instance.Position.Y + PitchDescription.PITCH_LENGTH / 2 + (float)Math.Sin((double)num3) * 0.9f * (float)Field.Instance.BoundaryRadiusH;
					parent.Fielder[num27].Position.Z = 0f;
					if (fidx == -1)
					{
						n = "CUSTOM";
						oldN = "CUSTOM";
					}
				}
				x2 = OptionsManager.Instance.Width / 2 + (int)(num28 * (float)num2);
				y = OptionsManager.Instance.Height / 2 + (int)(num29 * (float)num);
				num18 = (float)SpritesheetManager.Instance.GetSpriteSheet("gui").Sprites["gui"].Animations["marker_gold"].Frames[0].Width;
				num19 = (float)SpritesheetManager.Instance.GetSpriteSheet("gui").Sprites["gui"].Animations["marker_gold"].Frames[0].Height;
				SpritesheetManager.Instance.GetSpriteSheet("gui").BlitSprite2D("gui", "marker_gold", 0, (float)x2 - num18 / 2f, (float)y - num19);
				// Hovering only sets the picked fielder while the button is up. topLeft stores the
				// marker base the drag offset is measured from.
				if (SDL.MouseX >= x2 - num18 / 2 && SDL.MouseX <= x2 + num18 / 2 && SDL.MouseY >= y - num19 && SDL.MouseY <= y)
				{
					if (!SDL.LeftButton)
					{
						hilight = 1 + num27;
						topLeft.X = x2;
						topLeft.Y = y;
					}
					angle = num3 / ((float)Math.PI * 2f) * 360f;
					dist = num4;
				}
			}
			Gl.glColor4f(1f, 1f, 1f, 1f);
			for (int num31 = 0; num31 < option.Count; num31++)
			{
				option[num31].Draw(base.aq, ms);
			}
			// While editing, an extra character is appended to the name as the text cursor.
			string text = n + (edit ? '\u000e'.ToString() : "");
			int[] array2 = font.MeasureString(text);
			OpenGL.DrawButton(OptionsManager.Instance.Width / 2 - 100, 5, OptionsManager.Instance.Width / 2 + 100, 35, colour3);
			Gl.glColor4f(0f, 0f, 0f, 1f);
			// Drawing the text in black at four one-pixel offsets before drawing it in white gives
			// it an outline.
			font.DrawString(OpenGL.Width / 2 - array2[0] / 2 - 1, 20 + array2[1] / 2, text);
			font.DrawString(OpenGL.Width / 2 - array2[0] / 2 + 1, 20 + array2[1] / 2, text);
			font.DrawString(OpenGL.Width / 2 - array2[0] / 2, 20 + array2[1] / 2 - 1, text);
			font.DrawString(OpenGL.Width / 2 - array2[0] / 2, 20 + array2[1] / 2 + 1, text);
			Gl.glColor4f(1f, 1f, 1f, 1f);
			font.DrawString(OpenGL.Width / 2 - array2[0] / 2, 20 + array2[1] / 2, text);
			Gl.glColor4f(1f, 1f, 1f, 1f);
			SpritesheetManager.Instance.GetSpriteSheet("gui").BlitSprite2D("gui", "cursor", 0, SDL.MouseX, SDL.MouseY);
			if (hilight > 0)
			{
				float num21 = parent.Fielder[hilight - 1].Position.X - Pitch.Instance.Position.X - PitchDescription.PITCH_WIDTH / 2;
				float num22 = parent.Fielder[hilight - 1].Position.Y - Pitch.Instance.Position.Y - PitchDescription.PITCH_LENGTH / 2;
				for (num3 = (float)Math.Atan2(num22, num21); num3 < 0f; num3 += (float)Math.PI * 2f)
				{
				}
				num21 /= (float)Field.Instance.BoundaryRadiusW;
				num22 /= (float)Field.Instance.BoundaryRadiusH;
				num4 = (float)Math.Sqrt(num21 * num21 + num22 * num22);
				angle = num3 / ((float)Math.PI * 2f) * 360f;
				dist = num4;
				string text2 = parent.Fielder[hilight - 1].Name + " (" + parent.InningStatistics[parent.InningNumber].FindPosition(angle, dist) + ")";
				int num32 = OptionsManager.Instance.Width / 2 + (int)(num21 * (float)num2);
				int num33 = OptionsManager.Instance.Height / 2 + (int)(num22 * (float)num);
				array2 = font.MeasureString(text2);
				// The hover label is shifted left or up so it stays inside the window.
				if (num32 + array2[0] > OptionsManager.Instance.Width - 1)
				{
					num32 = OptionsManager.Instance.Width - 1 - array2[0];
				}
				if (num33 + array2[1] > OptionsManager.Instance.Height - 1)
				{
					num33 = OptionsManager.Instance.Height - 1 - array2[1];
				}
				Gl.glColor4f(0f, 0f, 0f, 1f);
				font.DrawString(num32 - 1, num33, text2);
				font.DrawString(num32 + 1, num33, text2);
				font.DrawString(num32, num33 - 1, text2);
				font.DrawString(num32, num33 + 1, text2);
				Gl.glColor4f(1f, 1f, 1f, 1f);
				font.DrawString(num32, num33, text2);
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
			// The fade-in runs once, on the first drawn frame.
			if (faded)
			{
				faded = false;
				ModalRenderFadeIn(120f);
			}
		}
	}
}
