/*
 * Gathers one frame of player input into public fields and drives controller vibration. GetInput
 * takes the keyboard result when any mapped key is down and reads the gamepad only otherwise, so
 * on keyboard frames the stick and trigger fields keep their last gamepad values. ctlNum picks
 * which pad is read and vibrated; Game1 sets it from the splash screen before the menu starts.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace MyLanderObj
{
    class Input
    {
        /// <summary>
        /// Game codes returned for some keyboard keys; they share bit values with the XINPUT_*
        /// codes below, for example LEFT equals DPAD_DOWN and RESET equals RIGHT_THUMB.
        /// </summary>
        public const int NO_INPUT = 0x0000;
        public const int THRUST = 0x0001;
        public const int LEFT = 0x0002;
        public const int RIGHT = 0x0004;
        public const int STOP = 0x0008;
        public const int PAUSE = 0x0010;
        public const int ADVANCED = 0x0020;
        public const int RESET = 0x0080;    // for reset of attitude and rate deccay

        /// <summary>
        /// One bit per gamepad control, so GetControllerButtons can OR several together and callers
        /// can test single bits with &amp;.
        /// </summary>
        public const int XINPUT_GAMEPAD_DPAD_UP = 0x00000001;
        public const int XINPUT_GAMEPAD_DPAD_DOWN = 0x00000002;
        public const int XINPUT_GAMEPAD_DPAD_LEFT = 0x00000004;
        public const int XINPUT_GAMEPAD_DPAD_RIGHT = 0x00000008;
        public const int XINPUT_GAMEPAD_START = 0x00000010;
        public const int XINPUT_GAMEPAD_BACK = 0x00000020;
        public const int XINPUT_GAMEPAD_LEFT_THUMB = 0x00000040;
        public const int XINPUT_GAMEPAD_RIGHT_THUMB = 0x00000080;
        public const int XINPUT_GAMEPAD_LEFT_SHOULDER = 0x00000100;
        public const int XINPUT_GAMEPAD_RIGHT_SHOULDER = 0x00000200;
        public const int XINPUT_GAMEPAD_LEFT_STICK = 0x00000400;
        public const int XINPUT_GAMEPAD_RIGHT_STICK = 0x00000800;
        public const int XINPUT_GAMEPAD_A = 0x00001000;
        public const int XINPUT_GAMEPAD_B = 0x00002000;
        public const int XINPUT_GAMEPAD_X = 0x00004000;
        public const int XINPUT_GAMEPAD_Y = 0x00008000;

        /// <summary>
        /// Screen input codes, compared with inpButton, so each one is its XINPUT_* bit.
        /// </summary>
        public enum inputcodes
        {
            INP_UP = XINPUT_GAMEPAD_DPAD_UP,
            INP_DOWN = XINPUT_GAMEPAD_DPAD_DOWN,
            INP_START = XINPUT_GAMEPAD_START,
            INP_BUTTON_A = XINPUT_GAMEPAD_A,
            INP_BUTTON_B = XINPUT_GAMEPAD_B,
            INP_LEFT_BUTTON = XINPUT_GAMEPAD_LEFT_SHOULDER,
            INP_RIGHT_BUTTON = XINPUT_GAMEPAD_RIGHT_SHOULDER
        }

        

        /// <summary>
        /// Controller number 1 to 4; any other value leaves ctlIndex at whatever it held before,
        /// PlayerIndex.One at first.
        /// </summary>
        public int ctlNum = 1;

        /// <summary>
        /// Bit set from the last GetInput; Game1 may OR stick-derived bits into it before passing
        /// it on.
        /// </summary>
        public int inpButton;
        public float fLeftJoystickX;
        public float fLeftJoystickY;
        public float fRightJoystickX;
        public float fRightJoystickY;
        public float fLeftTrigger;
        public float fRightTrigger;

        public PlayerIndex ctlIndex;

        /// <summary>
        /// A keyboard result of NO_INPUT falls through to the gamepad, so keyboard and gamepad
        /// codes are never combined in one frame.
        /// </summary>
        public void GetInput()
        {
            inpButton = GetKeyboardInput();
            if (inpButton == NO_INPUT)
            {
                inpButton = GetControllerButtons();
            }

        }

        private int GetKeyboardInput()
        {
            int kButton = NO_INPUT;
            KeyboardState kState = Keyboard.GetState();
            // Each key assigns rather than ORs, so with several keys down the last test wins: P
            // beats A, which beats Space, and so on back to Left.
            if (kState.IsKeyDown(Keys.Left))
            {
                kButton = LEFT;
            }
            if (kState.IsKeyDown(Keys.Right))
            {
                kButton = RIGHT;
            }
            if (kState.IsKeyDown(Keys.Up))
            {
                kButton = XINPUT_GAMEPAD_DPAD_UP;
            }
            if (kState.IsKeyDown(Keys.Down))
            {
                kButton = STOP;
            }
            if (kState.IsKeyDown(Keys.Space))
            {
                kButton = RESET;
            }
            if (kState.IsKeyDown(Keys.A))
            {
                kButton = XINPUT_GAMEPAD_BACK;
            }
            if (kState.IsKeyDown(Keys.P))
            {
                kButton = XINPUT_GAMEPAD_START;
            }
            return kButton;
        }
        /// <summary>
        /// Maps ctlNum to a PlayerIndex, then builds a bit set from that pad's buttons and D-pad
        /// and stores its sticks and triggers.
        /// </summary>
        private int GetControllerButtons()
        {
            switch (ctlNum)
            {
                case 1:
                    ctlIndex = PlayerIndex.One;
                    break;
                case 2:
                    ctlIndex = PlayerIndex.Two;
                    break;
                case 3:
                    ctlIndex = PlayerIndex.Three;
                    break;
                case 4:
                    ctlIndex = PlayerIndex.Four;
                    break;
            }
            int xInput = NO_INPUT;
            if (GamePad.GetState(ctlIndex).Buttons.Back == ButtonState.Pressed)
            {
                xInput |= XINPUT_GAMEPAD_BACK;
            }
            if (GamePad.GetState(ctlIndex).Buttons.Start == ButtonState.Pressed)
            {
                xInput |= XINPUT_GAMEPAD_START;
            }
            if (GamePad.GetState(ctlIndex).Buttons.A == ButtonState.Pressed)
            {
                xInput |= XINPUT_GAMEPAD_A;
            }
            if (GamePad.GetState(ctlIndex).Buttons.B == ButtonState.Pressed)
            {
                xInput |= XINPUT_GAMEPAD_B;
            }
            if (GamePad.GetState(ctlIndex).Buttons.X == ButtonState.Pressed)
            {
                xInput |= XINPUT_GAMEPAD_X;
            }
            if (GamePad.GetState(ctlIndex).Buttons.Y == ButtonState.Pressed)
            {
                xInput |= XINPUT_GAMEPAD_Y;
            }
            // BigButton sets the same bit as D-pad right, so the two read the same to callers.
            if (GamePad.GetState(ctlIndex).Buttons.BigButton == ButtonState.Pressed)
            {
                xInput |= XINPUT_GAMEPAD_DPAD_RIGHT;
            }
            if (GamePad.GetState(ctlIndex).Buttons.LeftShoulder == ButtonState.Pressed)
            {
                xInput |= XINPUT_GAMEPAD_LEFT_SHOULDER;
            }
            if (GamePad.GetState(ctlIndex).Buttons.RightShoulder == ButtonState.Pressed)
            {
                xInput |= XINPUT_GAMEPAD_RIGHT_SHOULDER;
            }
            if (GamePad.GetState(ctlIndex).Buttons.LeftStick == ButtonState.Pressed)
            {
                xInput |= XINPUT_GAMEPAD_LEFT_STICK;
            }
            if (GamePad.GetState(ctlIndex).Buttons.RightStick == ButtonState.Pressed)
            {
                xInput |= XINPUT_GAMEPAD_RIGHT_STICK;
            }
            if (GamePad.GetState(ctlIndex).DPad.Up == ButtonState.Pressed)
            {
                xInput |= XINPUT_GAMEPAD_DPAD_UP;
            }
            if (GamePad.GetState(ctlIndex).DPad.Down == ButtonState.Pressed)
            {
                xInput |= XINPUT_GAMEPAD_DPAD_DOWN;
            }
            if (GamePad.GetState(ctlIndex).DPad.Left == ButtonState.Pressed)
            {
                xInput |= XINPUT_GAMEPAD_DPAD_LEFT;
            }
            if (GamePad.GetState(ctlIndex).DPad.Right == ButtonState.Pressed)
            {
                xInput |= XINPUT_GAMEPAD_DPAD_RIGHT;
            }
            // Stick axes range from -1 to 1 with Y positive upward, and triggers from 0 to 1;
            // Game1 treats ±0.25 on the sticks as the dead zone.
            fLeftJoystickX = GamePad.GetState(ctlIndex).ThumbSticks.Left.X;
            fLeftJoystickY = GamePad.GetState(ctlIndex).ThumbSticks.Left.Y;
            fRightJoystickX = GamePad.GetState(ctlIndex).ThumbSticks.Right.X;
            fRightJoystickY = GamePad.GetState(ctlIndex).ThumbSticks.Right.Y;
            fLeftTrigger = GamePad.GetState(ctlIndex).Triggers.Left;
            fRightTrigger = GamePad.GetState(ctlIndex).Triggers.Right;
            return xInput;
        }

        /// <summary>
        /// SetVibration takes the left then the right motor speed, each 0 to 1; these helpers drive
        /// both, only the left, only the right, or neither. ctlIndex is set only when the gamepad
        /// is read, so vibration goes to the pad last read, PlayerIndex.One before any read.
        /// </summary>
        public void VibrateOn(float level)
        {
            GamePad.SetVibration(ctlIndex, level, level);
        }
        public void VibrateLeftOn(float level)
        {
            GamePad.SetVibration(ctlIndex, level, 0.0f);
        }
        public void VibrateRightOn(float level)
        {
            GamePad.SetVibration(ctlIndex, 0.0f, level);
        }
        public void VibrateOff()
        {
            GamePad.SetVibration(ctlIndex, 0.0f, 0.0f);
        }
    }
}
