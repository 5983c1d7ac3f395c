namespace Assets.Scripts.Input
{
    /// <summary>
    /// Groups every input binding name by device and player. The strings are looked up by name, so
    /// renaming one here breaks that control unless the binding it names is renamed too.
    /// </summary>
    public class Keys
    {
        public class Keyboard
        {
            /// <summary>
            /// Single-player keyboard set. Accelerator, Brake, Horizontal and Handbrake use names
            /// with no player suffix. Return and the camera controls still use the _p1 names.
            /// </summary>
            public class P1 : IKeyset
            {
                /** @brief String to bind the string keyboard_Accelerator */
                public string Accelerator => "keyboard_Accelerator";

                /** @brief String to bind the string keyboard_Brake */
                public string Brake => "keyboard_Brake";

                /** @brief String to bind the string keyboard_Horizontal */
                public string Horizontal => "keyboard_Horizontal";

                /** @brief String to bind the string keyboard_Return_p1 */
                public string Return => "keyboard_Return_p1";

                /** @brief String to bind the string keyboard_Handbrake */
                public string Handbrake => "keyboard_Handbrake";

                /** @brief String to bind the string joystick_Camera_Horizontal_p1 */
                public string CameraHorizontal => "joystick_Camera_Horizontal_p1";

                /** @brief String to bind the string joystick_Camera_Vertical_p1 */
                public string CameraVertical => "joystick_Camera_Vertical_p1";

                /** @brief String to bind the string keyboard_cameraSwitch_p1 */
                public string CameraSwitch => "keyboard_cameraSwitch_p1";

                /** @brief String to bind the string keyboard_cameraBack_p1 */
                public string CameraBack => "keyboard_cameraBack_p1";
            }


            /// <summary>
            /// Keyboard set for player one in a two-player game. Every driving control here takes
            /// the _p1 suffix, so it stays apart from the unsuffixed names in the single-player
            /// set.
            /// </summary>
            public class P1_multi : IKeyset
            {

                public string Accelerator => "keyboard_Accelerator_p1";
                public string Brake => "keyboard_Brake_p1";
                public string Horizontal => "keyboard_Horizontal_p1";
                public string Return => "keyboard_Return_p1";
                public string Handbrake => "keyboard_Handbrake_p1";
                /// <summary>
                /// The camera axes use joystick names even on keyboard, so they are shared with the
                /// gamepad set for the same player.
                /// </summary>
                public string CameraHorizontal => "joystick_Camera_Horizontal_p1";
                public string CameraVertical => "joystick_Camera_Vertical_p1";
                public string CameraSwitch => "keyboard_cameraSwitch_p1";
                public string CameraBack => "keyboard_cameraBack_p1";
            }


            /// <summary>
            /// Player two's keyboard set. Each name ends in _p2, so neither player's keys move the
            /// other's car.
            /// </summary>
            public class P2 : IKeyset
            {
                public string Accelerator => "keyboard_Accelerator_p2";
                public string Brake => "keyboard_Brake_p2";
                public string Horizontal => "keyboard_Horizontal_p2";
                public string Return => "keyboard_Return_p2";
                public string Handbrake => "keyboard_Handbrake_p2";
                public string CameraHorizontal => "joystick_Camera_Horizontal_p2";
                public string CameraVertical => "joystick_Camera_Vertical_p2";
                public string CameraSwitch => "keyboard_cameraSwitch_p2";
                public string CameraBack => "keyboard_cameraBack_p2";
            }
        }

        /// <summary>
        /// Gamepad sets, one for each player. Every name carries the player suffix.
        /// </summary>
        public class Joystick
        {

            public class P1 : IKeyset
            {
                /** @brief String to bind the string joystick_Accelerator_p1 */
                public string Accelerator => "joystick_Accelerator_p1";

                /** @brief String to bind the string joystick_Brake_p1 */
                public string Brake => "joystick_Brake_p1";

                /** @brief String to bind the string joystick_Horizontal_p1 */
                public string Horizontal => "joystick_Horizontal_p1";

                /** @brief String to bind the string joystick_Return_p1 */
                public string Return => "joystick_Return_p1";

                /** @brief String to bind the string joystick_Handbrake_p1 */
                public string Handbrake => "joystick_Handbrake_p1";

                /** @brief String to bind the string joystick_Camera_Horizontal_p1 */
                public string CameraHorizontal => "joystick_Camera_Horizontal_p1";

                /** @brief String to bind the string joystick_Camera_Vertical_p1 */
                public string CameraVertical => "joystick_Camera_Vertical_p1";

                /** @brief String to bind the string joystick_cameraSwitch_p1 */
                public string CameraSwitch => "joystick_cameraSwitch_p1";

                /** @brief String to bind the string joystick_cameraBack_p1 */
                public string CameraBack => "joystick_cameraBack_p1";
            }

            public class P2 : IKeyset
            {
                /** @brief String to bind the string joystick_Accelerator_p2 */
                public string Accelerator => "joystick_Accelerator_p2";

                /** @brief String to bind the string joystick_Brake_p2 */
                public string Brake => "joystick_Brake_p2";

                /** @brief String to bind the string joystick_Horizontal_p2 */
                public string Horizontal => "joystick_Horizontal_p2";

                /** @brief String to bind the string joystick_Return_p2 */
                public string Return => "joystick_Return_p2";

                /** @brief String to bind the string joystick_Handbrake_p2 */
                public string Handbrake => "joystick_Handbrake_p2";

                /** @brief String to bind the string joystick_Camera_Horizontal_p2 */
                public string CameraHorizontal => "joystick_Camera_Horizontal_p2";

                /** @brief String to bind the string joystick_Camera_Vertical_p2 */
                public string CameraVertical => "joystick_Camera_Vertical_p2";

                /** @brief String to bind the string joystick_cameraSwitch_p2 */
                public string CameraSwitch => "joystick_cameraSwitch_p2";

                /** @brief String to bind the string joystick_cameraBack_p2 */
                public string CameraBack => "joystick_cameraBack_p2";
            }
        }

        /// <summary>
        /// Steering wheel sets. Driving and camera buttons use wheel names, but the camera axes
        /// reuse the joystick names for the same player.
        /// </summary>
        public class Wheel
        {
            public class P1 : IKeyset
            {
                /** @brief String to bind the string wheel_Accelerator_p1 */
                public string Accelerator => "wheel_Accelerator_p1";

                /** @brief String to bind the string wheel_Brake_p1 */
                public string Brake => "wheel_Brake_p1";

                /** @brief String to bind the string wheel_Horizontal_p1 */
                public string Horizontal => "wheel_Horizontal_p1";

                /** @brief String to bind the string wheel_Return_p1 */
                public string Return => "wheel_Return_p1";

                /** @brief String to bind the string wheel_Handbrake_p1 */
                public string Handbrake => "wheel_Handbrake_p1";

                /** @brief String to bind the string joystick_Camera_Horizontal_p1 */
                public string CameraHorizontal => "joystick_Camera_Horizontal_p1";

                /** @brief String to bind the string joystick_Camera_Vertical_p1 */
                public string CameraVertical => "joystick_Camera_Vertical_p1";

                /** @brief String to bind the string wheel_cameraSwitch_p1 */
                public string CameraSwitch => "wheel_cameraSwitch_p1";

                /** @brief String to bind the string wheel_cameraBack_p1 */
                public string CameraBack => "wheel_cameraBack_p1";
            }

            public class P2 : IKeyset
            {
                /** @brief String to bind the string wheel_Accelerator_p2 */
                public string Accelerator => "wheel_Accelerator_p2";

                /** @brief String to bind the string wheel_Brake_p2 */
                public string Brake => "wheel_Brake_p2";

                /** @brief String to bind the string wheel_Horizontal_p2 */
                public string Horizontal => "wheel_Horizontal_p2";

                /** @brief String to bind the string wheel_Return_p2 */
                public string Return => "wheel_Return_p2";

                /** @brief String to bind the string wheel_Handbrake_p2 */
                public string Handbrake => "wheel_Handbrake_p2";

                /** @brief String to bind the string joystick_Camera_Horizontal_p2 */
                public string CameraHorizontal => "joystick_Camera_Horizontal_p2";

                /** @brief String to bind the string joystick_Camera_Vertical_p2 */
                public string CameraVertical => "joystick_Camera_Vertical_p2";

                /** @brief String to bind the string wheel_cameraSwitch_p2 */
                public string CameraSwitch => "wheel_cameraSwitch_p2";

                /** @brief String to bind the string wheel_cameraBack_p2 */
                public string CameraBack => "wheel_cameraBack_p2";
            }
        }
    }
}
