namespace FlagStorage {
    /// <summary>
    /// 描述一个开关选项
    /// </summary>
    internal class ToggleEventArgs {
        /// <summary>
        /// 开关是否开启
        /// </summary>
        private bool isEnabled;

        /// <summary>
        /// 描述一个开关选项
        /// </summary>
        public ToggleEventArgs () { 
        }


        /// <summary>
        /// 描述一个开关选项
        /// </summary>
        /// <param name="enabled">开关是否开启</param>
        public ToggleEventArgs (bool enabled) {
            // The parameterless constructor leaves isEnabled at false, the bool default. This
            // overload sets it explicitly.
            isEnabled = enabled;
        }


        /// <summary>
        /// 获取开关是否开启
        /// </summary>
        /// <returns>开关是否开启</returns>
        public bool GetValue () { 
            bool value = isEnabled;
            return value;
        }


        /// <summary>
        /// 设置开关是否开启
        /// </summary>
        /// <param name="value">开关是否开启</param>
        public void SetValue (bool value) { 
            isEnabled = value;
        }

    }
}
