namespace MyLanderObj
{
    /// <summary>
    /// Button codes for the pause and high-score screens, compared with Input.inpButton, so each
    /// one is its XINPUT_* bit.
    /// </summary>
    static class MXInput
    {
        public enum Buttons
        {
            UP = Input.XINPUT_GAMEPAD_DPAD_UP,
            DOWN = Input.XINPUT_GAMEPAD_DPAD_DOWN,
            A = Input.XINPUT_GAMEPAD_A,
            B = Input.XINPUT_GAMEPAD_B
        }
    }
}
