/*
 * Polls SDL once per Update call and keeps the results in static fields, holding this frame's and
 * the previous frame's mouse buttons and keys so that MouseClicked, KeyPressed and KeyPress can
 * detect fresh presses. Update reads the mouse, rebuilds the key array from the keyboard and folds
 * two-key direction chords into single diagonal keys. In gameplay states it turns clicks into a
 * unit direction and a Dir code. When a joystick is open, the stick steers the cursor and writes
 * direction and button keys into the same array. Start must run first.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;
using Cricket.Main;
using Cricket.Main.GameObject;
using Tao.OpenGl;
using Tao.Sdl;
using Utility.Graphics;

namespace Utility.Input
{
    /* Difference between SDL and the other classes is that they don't draw anything */

    class SDL
    {
        /// <summary>
        /// Cursor position in window pixels; in gamepad mode Update moves it from the stick and
        /// clamps it to the window instead of reading the mouse.
        /// </summary>
        static int mouseX, mouseY;
        static int oldMouseX, oldMouseY;
        static int lastClickX, lastClickY;
        static int deltaX, deltaY;
        /// <summary>
        /// MouseClicked compares current with previous state, so each Update copies the current
        /// value into the old one before reading new input.
        /// </summary>
        static bool leftButton, rightButton;
        static bool oldLeftButton, oldRightButton;

        /// <summary>
        /// Indexed by key code and sized at 1024 by Start. Update rebuilds key from the keyboard on
        /// each call before adding folded diagonals and gamepad keys, so those extra entries last
        /// only one frame.
        /// </summary>
        static bool[] oldKey, key;

        public const float SPEED = 100f;
        public const float VERTICAL_SPEED = 40f;

        static IntPtr joystick;

        /// <summary>
        /// dx and dy hold the unit vector from screen centre to the latest click; pdx and pdy take
        /// a copy only when either component was positive.
        /// </summary>
        static float dx, dy, pdx, pdy;
        static int dir;

        static bool useMouse;
        /// <summary>
        /// Starts true, but Update overwrites it on each call with whether joystick 0 is open, so a
        /// value set through UseGamepad lasts only until the next Update.
        /// </summary>
        static bool useGamepad = true;
        /// <summary>
        /// Pressed state of up to 16 joystick buttons, cleared and refilled on each Update.
        /// </summary>
        static bool[] gamepadButtons = new bool[16];

        /// <summary>
        /// Setting the old position too and zeroing the deltas keeps the next mouse-mode Update
        /// from reporting the jump as movement.
        /// </summary>
        public static void WarpMouse(int x, int y)
        {
            mouseX = x;
            mouseY = y;
            oldMouseX = x;
            oldMouseY = y;
            deltaX = 0;
            deltaY = 0;
            Tao.Sdl.Sdl.SDL_WarpMouse((short)x, (short)y);
        }

        public static float PDX
        {
            get { return pdx; }
            set { pdx = value; }
        }

        public static float PDY
        {
            get { return pdy; }
            set { pdy = value; }
        }

        public static bool UseMouse
        {
            get { return useMouse; }
            set { useMouse = value; }
        }

        public static bool UseGamepad
        {
            get { return useGamepad; }
            set { useGamepad = value; }
        }

        public static int Dir
        {
            get { return dir; }
            set { dir = value; }
        }

        public static float DX
        {
            get { return dx; }
            set { dx = value; }
        }

        public static float DY
        {
            get { return dy; }
            set { dy = value; }
        }

        public static int MouseX
        {
            get { return mouseX; }
        }

        public static int MouseY
        {
            get { return mouseY; }
        }

        public static int OldMouseX
        {
            get { return oldMouseX; }
        }

        public static int OldMouseY
        {
            get { return oldMouseY; }
        }

        public static int DeltaX
        {
            get { return deltaX; }
        }
        public static int DeltaY
        {
            get { return deltaY; }
        }

        /// <summary>
        /// Clearing both current and previous states makes MouseClicked and MouseDown read false
        /// until the next Update reads the buttons again.
        /// </summary>
        public static void ResetMouse()
        {
            leftButton = false;
            oldLeftButton = false;
            rightButton = false;
            oldRightButton = false;
        }

        public static bool LeftButton
        {
            get { return leftButton; }
        }

        public static bool RightButton
        {
            get { return rightButton; }
        }

        public static bool OldLeftButton
        {
            get { return oldLeftButton; }
        }

        public static bool OldRightButton
        {
            get { return oldRightButton; }
        }

        /// <summary>
        /// There is no bounds check, so idx must be below the array length, which is 1024 after
        /// Start.
        /// </summary>
        public static void SetKey(int idx, bool value)
        {
            key[idx] = value;
        }

        public static bool Key(int idx)
        {
            return key[idx];
        }
        public static bool OldKey(int idx)
        {
            return oldKey[idx];
        }

        /// <summary>
        /// True only on the Update where a button went from up to down; holding the button keeps
        /// this false afterwards.
        /// </summary>
        public static bool MouseClicked
        {
            get { return ((leftButton && !oldLeftButton) || (rightButton && !oldRightButton)); }
        }

        public static bool MouseDown
        {
            get { return (leftButton || rightButton); }
        }

        /// <summary>
        /// Scans for any key that is down now but was up in the previous Update; the length guard
        /// skips indexes that oldKey lacks.
        /// </summary>
        public static bool KeyPressed
        {
            get
            {
                for (int i = 0; i < key.Length; i++)
                {
                    if (oldKey.Length > i)
                        if (!oldKey[i] && key[i])
                            return true;
                }

                return false;
            }
        }

        /// <summary>
        /// Returns the lowest freshly pressed index, or -1 if there is none; if keys 97 and 120
        /// both go down in the same Update, 97 is returned.
        /// </summary>
        public static int KeyPress
        {
            get
            {
                for (int i = 0; i < key.Length; i++)
                {
                    if (oldKey.Length > i)
                        if (!oldKey[i] && key[i] && i != 304 && i != 303) // Excluding `Shift'
                            return i;
                }

                return -1;
            }
        }

        /// <summary>
        /// Starts the cursor at -1, -1 and sizes both key arrays at 1024, so the null check in
        /// Update never fires after this. It opens joystick 0 and returns true even when none is
        /// found, which IsGamepadEnabled then reports.
        /// </summary>
        public static bool Start()
        {
            mouseX = -1;
            mouseY = -1;
            oldMouseX = mouseX;
            oldMouseY = mouseY;
            leftButton = false;
            rightButton = false;
            oldLeftButton = leftButton;
            oldRightButton = rightButton;

            oldKey = new bool[1024];
            key = new bool[1024];

            Sdl.SDL_Init(Sdl.SDL_INIT_JOYSTICK);

            joystick = Sdl.SDL_JoystickOpen(0);

            return true;
        }

        public static int LastClickX
        {
            get { return lastClickX; }
        }

        public static int LastClickY
        {
            get { return lastClickY; }
        }

        public static void Stop()
        {
        }

        /// <summary>
        /// Zeroes both arrays, so no key reads as held or freshly pressed until the next Update
        /// fills key from the keyboard.
        /// </summary>
        public static void Clear()
        {
            for (int i = 0; i < oldKey.Length; i++)
                oldKey[i] = false;

            for (int i = 0; i < key.Length; i++)
                key[i] = false;
        }

        /// <summary>
        /// Returns the lowest pressed button index recorded by the last Update, or -1 when none is
        /// down.
        /// </summary>
        public static int GetGamepadButton()
        {
            for (int i = 0; i < 16; i++)
            {
                if (gamepadButtons[i])
                    return i;
            }

            return -1;
        }

        /// <summary>
        /// Reports only whether Start got a joystick handle; it does not check whether the device
        /// is still open.
        /// </summary>
        public static bool IsGamepadEnabled
        {
            get
            {
                if (joystick != IntPtr.Zero)
                    return true;
                else
                    return false;
            }
        }

        /// <summary>
        /// Stick readings taken on the first gamepad Update and treated as the centre position; -1
        /// means not yet captured.
        /// </summary>
        static int restX = -1;
        static int restY = -1;

        public static void Update()
        {
            // Refreshes SDL's input state so the mouse, keyboard and joystick queries below see
            // current values.
            Sdl.SDL_PumpEvents();

            // This test uses the useGamepad value from the previous call, because the value is
            // reassigned further down.
            if (!useGamepad)
            {
                byte mouseState = Sdl.SDL_GetMouseState(out mouseX, out mouseY);

                // The delta is taken before the old position is overwritten, so it measures motion
                // since the previous Update.
                deltaX = mouseX - oldMouseX;
                deltaY = mouseY - oldMouseY;

                if ((mouseX != oldMouseX) || (mouseY != oldMouseY))
                {
                    oldMouseX = mouseX;
                    oldMouseY = mouseY;
                }

                oldLeftButton = leftButton;
                oldRightButton = rightButton;
                leftButton = false;
                rightButton = false;

                // SDL button masks 1 and 3 are the left and right mouse buttons.
                leftButton = ((mouseState & Sdl.SDL_BUTTON(1)) != 0);
                rightButton = ((mouseState & Sdl.SDL_BUTTON(3)) != 0);
            }
            int num;

            byte[] rawKeys = Sdl.SDL_GetKeyState(out num);

            // Reached only if Update runs before Start; the arrays then match the length of the
            // keyboard state.
            if (key == null)
            {
                key = new bool[num];
                oldKey = new bool[num];
            }

            // Snapshots last frame's keys before overwriting them, so KeyPressed and KeyPress
            // compare against the previous Update.
            for (int i = 0; i < num; i++)
                oldKey[i] = key[i];

            for (int i = 0; i < num; i++)
            {
                // Only an exact value of 1 counts as down.
                key[i] = rawKeys[i] == 1;

                if (i == 304)
                {
                    key[i] = key[i] || rawKeys[1] != 0;
                }

                if (i == 303)
                {
                    key[i] = key[i] || rawKeys[2] != 0;
                }
            }

            // Normal keys

            if (key[OptionsManager.Instance.KeyA] && key[OptionsManager.Instance.KeyW])
            {
                // Two held direction keys become one diagonal key: A with W gives Q, D with W
                // gives E, A with X gives Z and D with X gives C, and both source keys are
                // cleared.
                key[OptionsManager.Instance.KeyQ] = true;
                key[OptionsManager.Instance.KeyA] = false;
                key[OptionsManager.Instance.KeyW] = false;
            }
            // The checks run in order on the already folded array: with A, D and W all held, the
            // first check clears W, so this one does not fire and only Q results.
            if (key[OptionsManager.Instance.KeyD] && key[OptionsManager.Instance.KeyW])
            {
                key[OptionsManager.Instance.KeyE] = true;
                key[OptionsManager.Instance.KeyD] = false;
                key[OptionsManager.Instance.KeyW] = false;
            }
            if (key[OptionsManager.Instance.KeyA] && key[OptionsManager.Instance.KeyX])
            {
                key[OptionsManager.Instance.KeyZ] = true;
                key[OptionsManager.Instance.KeyA] = false;
                key[OptionsManager.Instance.KeyX] = false;
            }
            if (key[OptionsManager.Instance.KeyD] && key[OptionsManager.Instance.KeyX])
            {
                key[OptionsManager.Instance.KeyC] = true;
                key[OptionsManager.Instance.KeyD] = false;
                key[OptionsManager.Instance.KeyX] = false;
            }

            // Emulated mouse for Joystick

            if (useMouse && OptionsManager.Instance.GameState != null && OptionsManager.Instance.GameState.Count > 0 && OptionsManager.Instance.GameState.Peek() != null && !OptionsManager.Instance.GameState.Peek().GetType().IsSubclassOf(typeof(GameStateMenu)))
            {

                // Left Mouse Button
                if (leftButton)
                {
                    // Reached only when UseMouse is set and the top game state is not derived from
                    // GameStateMenu; IsSubclassOf is false for GameStateMenu itself, so that exact
                    // type passes. Mouse buttons are mirrored onto the B1 and B2 keys.
                    key[OptionsManager.Instance.KeyB1] = true;
                }
                else
                {
                    key[OptionsManager.Instance.KeyB1] = false;
                }

                // Right Mouse Button
                if (rightButton)
                {
                    key[OptionsManager.Instance.KeyB2] = true;
                }
                else
                {
                    key[OptionsManager.Instance.KeyB2] = false;
                }

                // Calculate acceleration

                float acc;

                // In gamepad mode, leftButton and rightButton still hold the previous Update's
                // gamepad result here, because the gamepad block below refreshes them later.
                if (leftButton || rightButton)
                {
                    lastClickX = mouseX;
                    lastClickY = mouseY;
                    // A click at (500, 300) in an 800 by 600 window gives (100, 0), which becomes
                    // (1, 0) after division by its length of 100.
                    dx = (float)(mouseX - OptionsManager.Instance.Width / 2);
                    dy = (float)(mouseY - OptionsManager.Instance.Height / 2);

                    acc = (float)(Math.Sqrt(dx * dx + dy * dy));

                    // A click exactly at the centre leaves dx and dy at 0 instead of dividing by
                    // zero.
                    if (acc != 0)
                    {
                        dx /= acc;
                        dy /= acc;
                    }

                    // A click up and to the left, such as (-0.6, -0.8), has no positive component
                    // and keeps the previous pdx and pdy.
                    if (dx > 0 || dy > 0)
                    {
                        pdx = dx;
                        pdy = dy;
                    }
                }
                else
                {
                    // With no button held, the cursor is recentred through SDL directly, without
                    // updating mouseX, oldMouseX or the deltas.
                    Sdl.SDL_WarpMouse((short)(OptionsManager.Instance.Width / 2), (short)(OptionsManager.Instance.Height / 2));
                }

                // Calculate Direction

                int degrees = (int)((Math.Atan2(-dy, dx) / (Math.PI * 2)) * 360.0f);
                // degrees is the truncated angle of (dx, -dy) in the range 0 to 359, with y
                // negated so that 90 points up the screen; for example (0, -1) gives atan2(1, 0),
                // which is 90.
                if (degrees < 0)
                    degrees += 360;

                // Dir changes only while the left button is down, or while the right button is
                // down with a component beyond 0.25; otherwise it keeps its last value. Each 45
                // degree sector gives one code: 338 to 22 gives 6, 90 gives 8, 180 gives 4 and 270
                // gives 2, with 9, 7, 1 and 3 on the diagonals in between.
                if (leftButton || (rightButton && (Math.Abs(dx) > 0.25f || Math.Abs(dy) > 0.25f)))
                {
                    if (degrees >= (337.5f) || degrees < (22.5f))
                    {
                        dir = 6;
                    }
                    else if (degrees >= (22.5f) && degrees < (67.5f))
                    {
                        dir = 9;
                    }
                    else if (degrees >= (67.5f) && degrees < (112.5f))
                    {
                        dir = 8;
                    }
                    else if (degrees >= (112.5f) && degrees < (157.5f))
                    {
                        dir = 7;
                    }
                    else if (degrees >= (157.5f) && degrees < (202.5f))
                    {
                        dir = 4;
                    }
                    else if (degrees >= (202.5f) && degrees < (247.5f))
                    {
                        dir = 1;
                    }
                    else if (degrees >= (247.5f) && degrees < (292.5f))
                    {
                        dir = 2;
                    }
                    else if (degrees >= (292.5f) && degrees < (337.5f))
                    {
                        dir = 3;
                    }
                }
            }

            // Button flags are cleared on each call, so they stay false whenever no joystick is
            // open.
            for (int i = 0; i < 16; i++)
            {
                gamepadButtons[i] = false;
            }

            // Decides both the gamepad block below and whether the mouse branch runs on the next
            // Update.
            useGamepad = (Tao.Sdl.Sdl.SDL_JoystickOpened(0)) != 0;

            // Check JOYSTICK

            if (useGamepad)
            {
                // The previous state is saved and cleared before the joystick sets it, so
                // MouseClicked sees gamepad presses as fresh.
                oldLeftButton = leftButton;
                oldRightButton = rightButton;
                leftButton = false;
                rightButton = false;

                Sdl.SDL_JoystickUpdate();

                if (restX == -1)
                {
                    restX = Sdl.SDL_JoystickGetAxis(joystick, 0);
                }
                if (restY == -1)
                {
                    restY = Sdl.SDL_JoystickGetAxis(joystick, 1);
                }

                // Axis values have the rest reading removed, so x is the offset from rest; moves
                // of 16 or less are ignored as drift.
                int x = Sdl.SDL_JoystickGetAxis(joystick, 0) - restX;
                int y = Sdl.SDL_JoystickGetAxis(joystick, 1) - restY;

                if (Math.Abs(x) > 16)
                {
                    // The cursor moves by the offset divided by Sensitivity truncated to int: an
                    // offset of 3200 with a Sensitivity of 100 moves it 32 pixels per Update.
                    mouseX += x / (int)OptionsManager.Instance.Sensitivity;
                }
                if (Math.Abs(y) > 16)
                {
                    mouseY += y / (int)OptionsManager.Instance.Sensitivity;
                }

                // Clamped to the range 0 through Width and 0 through Height, both inclusive.
                if (mouseX < 0)
                    mouseX = 0;
                if (mouseY < 0)
                    mouseY = 0;
                if (mouseX > OptionsManager.Instance.Width)
                    mouseX = OptionsManager.Instance.Width;
                if (mouseY > OptionsManager.Instance.Height)
                    mouseY = OptionsManager.Instance.Height;

                // The old position is always overwritten here, so the deltas cover exactly one
                // Update.
                deltaX = mouseX - oldMouseX;
                deltaY = mouseY - oldMouseY;
                oldMouseX = mouseX;
                oldMouseY = mouseY;

                // Check navigation keys

                if (x < -OptionsManager.Instance.Sensitivity || (OptionsManager.Instance.KeyLeft != -1 && Sdl.SDL_JoystickGetButton(joystick, OptionsManager.Instance.KeyLeft) > 0))
                {
                    // A stick offset beyond Sensitivity in raw axis units, or a mapped direction
                    // button (-1 meaning unmapped), counts as pressed. Left with up gives Q, left
                    // with down gives Z and left alone gives A. The keyboard diagonal folding has
                    // already run, so these diagonals are written directly.
                    if (y < -OptionsManager.Instance.Sensitivity || (OptionsManager.Instance.KeyUp != -1 && Sdl.SDL_JoystickGetButton(joystick, OptionsManager.Instance.KeyUp) > 0))
                    {
                        key[OptionsManager.Instance.KeyQ] = true;
                    }
                    else if (y > OptionsManager.Instance.Sensitivity || (OptionsManager.Instance.KeyDown != -1 && Sdl.SDL_JoystickGetButton(joystick, OptionsManager.Instance.KeyDown) > 0))
                    {
                        key[OptionsManager.Instance.KeyZ] = true;
                    }
                    else
                    {
                        key[OptionsManager.Instance.KeyA] = true;
                    }
                }
                else if (x > OptionsManager.Instance.Sensitivity || (OptionsManager.Instance.KeyRight != -1 && Sdl.SDL_JoystickGetButton(joystick, OptionsManager.Instance.KeyRight) > 0))
                {
                    // The right side mirrors the left: up gives E, down gives C and otherwise D.
                    if (y < -OptionsManager.Instance.Sensitivity || (OptionsManager.Instance.KeyUp != -1 && Sdl.SDL_JoystickGetButton(joystick, OptionsManager.Instance.KeyUp) > 0))
                    {
                        key[OptionsManager.Instance.KeyE] = true;
                    }
                    else if (y > OptionsManager.Instance.Sensitivity || (OptionsManager.Instance.KeyDown != -1 && Sdl.SDL_JoystickGetButton(joystick, OptionsManager.Instance.KeyDown) > 0))
                    {
                        key[OptionsManager.Instance.KeyC] = true;
                    }
                    else
                    {
                        key[OptionsManager.Instance.KeyD] = true;
                    }
                }
                else if (y < -OptionsManager.Instance.Sensitivity || (OptionsManager.Instance.KeyUp != -1 && Sdl.SDL_JoystickGetButton(joystick, OptionsManager.Instance.KeyUp) > 0))
                {
                    // Reached only when neither side is active; up alone gives W and down alone
                    // gives X.
                    key[OptionsManager.Instance.KeyW] = true;
                }
                else if (y > OptionsManager.Instance.Sensitivity || (OptionsManager.Instance.KeyDown != -1 && Sdl.SDL_JoystickGetButton(joystick, OptionsManager.Instance.KeyDown) > 0))
                {
                    key[OptionsManager.Instance.KeyX] = true;
                }

                // Check mouse clicks

                for (int i = 0; i < Sdl.SDL_JoystickNumButtons(joystick) && i < gamepadButtons.Length; i++)
                {
                    // Records at most the first 16 buttons, or fewer if the joystick has fewer.
                    gamepadButtons[i] = Sdl.SDL_JoystickGetButton(joystick, i) > 0;

                }

                // JB1 and JB2 held together set key 27 and nothing else. Otherwise only the first
                // held button in the order JB1, JB2, JB3, JB4 is applied, with JB1, JB3 and JB4
                // counting as a left click and JB2 as a right click.
                if (OptionsManager.Instance.KeyJB1 != -1 && Sdl.SDL_JoystickGetButton(joystick, OptionsManager.Instance.KeyJB1) > 0 &&
                    OptionsManager.Instance.KeyJB2 != -1 && Sdl.SDL_JoystickGetButton(joystick, OptionsManager.Instance.KeyJB2) > 0)
                {
                    key[27] = true;
                }
                else if (OptionsManager.Instance.KeyJB1 != -1 && Sdl.SDL_JoystickGetButton(joystick, OptionsManager.Instance.KeyJB1) > 0)
                {
                    key[OptionsManager.Instance.KeyB1] = true;
                    leftButton = true;
                }
                else if (OptionsManager.Instance.KeyJB2 != -1 && Sdl.SDL_JoystickGetButton(joystick, OptionsManager.Instance.KeyJB2) > 0)
                {
                    key[OptionsManager.Instance.KeyB2] = true;
                    rightButton = true;
                }
                else if (OptionsManager.Instance.KeyJB3 != -1 && Sdl.SDL_JoystickGetButton(joystick, OptionsManager.Instance.KeyJB3) > 0)
                {
                    key[OptionsManager.Instance.KeyB3] = true;
                    leftButton = true;
                }
                else if (OptionsManager.Instance.KeyJB4 != -1 && Sdl.SDL_JoystickGetButton(joystick, OptionsManager.Instance.KeyJB4) > 0)
                {
                    key[OptionsManager.Instance.KeyB4] = true;
                    leftButton = true;
                }
            }

            // Check keyboard screenshot keys

            if (Key(293))
            {
                // Key reports the held state, not a fresh press, so a capture is taken on each
                // Update while key 293 is down; any failure is written to the console and skipped.
                try
                {

                    // Pack alignment 1 keeps rows tightly packed, so the buffer holds exactly
                    // Width times Height times 4 bytes.
                    Gl.glPixelStorei(Gl.GL_PACK_ALIGNMENT, 1);

                    byte[] pixels = new byte[OpenGL.Width * OpenGL.Height * 4];

                    // Reads the framebuffer as RGBA bytes starting from its bottom-left corner.
                    Gl.glReadPixels(0, 0, OpenGL.Width, OpenGL.Height, Gl.GL_RGBA, Gl.GL_UNSIGNED_BYTE, pixels);
                    

                    using (Bitmap bmp = new Bitmap(OpenGL.Width, OpenGL.Height, System.Drawing.Imaging.PixelFormat.Format24bppRgb))
                    {
                        // Stride can exceed Width times 3 because of row padding, so rows are
                        // addressed through Stride below.
                        BitmapData lockedData = bmp.LockBits(new Rectangle(0, 0, bmp.Width, bmp.Height), System.Drawing.Imaging.ImageLockMode.WriteOnly, bmp.PixelFormat);

                        unsafe
                        {
                            byte* scan0 = (byte*)lockedData.Scan0.ToPointer();

                            int currpix = 0;

                            for (int y = 0; y < OpenGL.Height; y++)
                            {
                                for (int x = 0; x < OpenGL.Width; x++)
                                {
                                    //Setting the color values after a bit of gamma processing
                                    byte r, g, b;

                                    // Multiplying by 1f and capping at 255 leaves each byte
                                    // unchanged. r takes the source blue byte and b the red one,
                                    // so memory receives blue, green, red, the byte order of a
                                    // 24bpp GDI+ bitmap.
                                    r = (byte)Math.Min((int)(pixels[currpix + 2] * 1f), 255);
                                    g = (byte)Math.Min((int)(pixels[currpix + 1] * 1f), 255);
                                    b = (byte)Math.Min((int)(pixels[currpix + 0] * 1f), 255);

                                    // GL Ordering is reversed, so we use bmp.Height - y - 1
                                    int index = ((OpenGL.Height - 1 - y) * lockedData.Stride) + (x * 3);
                                    scan0[index + 0] = r;
                                    scan0[index + 1] = g;
                                    scan0[index + 2] = b;

                                    currpix += 4;//four bytes per pixel are read
                                }
                            }
                        }
                        bmp.UnlockBits(lockedData);

                        Clipboard.Clear();
                        // A separate copy goes to the clipboard, because bmp is disposed when the
                        // using block ends.
                        Clipboard.SetImage(new Bitmap(bmp));

                        bmp.Dispose();
                    }
                }
                catch(Exception ex)
                {
                    Console.Write(ex.Message);
                }
            }

            // Same readback and conversion as the clipboard capture, but the image is saved as a
            // JPEG file instead.
            if (Key(292))
            {
                try
                {
                    Gl.glPixelStorei(Gl.GL_PACK_ALIGNMENT, 1);

                    byte[] pixels = new byte[OpenGL.Width * OpenGL.Height * 4];

                    Gl.glReadPixels(0, 0, OpenGL.Width, OpenGL.Height, Gl.GL_RGBA, Gl.GL_UNSIGNED_BYTE, pixels);

                    using (Bitmap bmp = new Bitmap(OpenGL.Width, OpenGL.Height, System.Drawing.Imaging.PixelFormat.Format24bppRgb))
                    {
                        BitmapData lockedData = bmp.LockBits(new Rectangle(0, 0, bmp.Width, bmp.Height), System.Drawing.Imaging.ImageLockMode.WriteOnly, bmp.PixelFormat);

                        unsafe
                        {
                            byte* scan0 = (byte*)lockedData.Scan0.ToPointer();

                            int currpix = 0;

                            for (int y = 0; y < OpenGL.Height; y++)
                            {
                                for (int x = 0; x < OpenGL.Width; x++)
                                {
                                    //Setting the color values after a bit of gamma processing
                                    byte r, g, b;

                                    r = (byte)Math.Min((int)(pixels[currpix + 2] * 1f), 255);
                                    g = (byte)Math.Min((int)(pixels[currpix + 1] * 1f), 255);
                                    b = (byte)Math.Min((int)(pixels[currpix + 0] * 1f), 255);

                                    // GL Ordering is reversed, so we use bmp.Height - y - 1
                                    int index = ((OpenGL.Height - 1 - y) * lockedData.Stride) + (x * 3);
                                    scan0[index + 0] = r;
                                    scan0[index + 1] = g;
                                    scan0[index + 2] = b;

                                    currpix += 4;//four bytes per pixel are read
                                }
                            }
                        }
                        bmp.UnlockBits(lockedData);

                        // The path is the snaps folder under APPFOLDER with the current time in
                        // the file name, slashes turned into dashes and colons into dots, and
                        // backslashes then replaced by the platform's separator.
                        bmp.Save((Game.APPFOLDER + "\\snaps\\snap-" + DateTime.Now.ToString().Replace('/', '-').Replace(':', '.') + ".jpg").Replace('\\', System.IO.Path.DirectorySeparatorChar), ImageFormat.Jpeg);
                        bmp.Dispose();
                    }
                }
                catch (Exception ex)
                {
                    Console.Write(ex.Message);
                }
            }
        }
    }
}
