/*
 * Classifies Windows device-change messages and reports whether an inserted or removed USB device
 * matches fixed vendor/product ID strings. A window registers through the native
 * oRegisterDeviceInterface import, then passes each message to HandleWindowMessage. For arrival
 * and removal events, HandleWindowMessage reads the device path from the broadcast structure in
 * LParam via GetDeviceName and checks it against the two ID lists.
 */
using System;
using System.Text;
using System.Windows.Forms;
using System.Runtime.InteropServices;
namespace DeviceNotification
{
   internal class DeviceNotifier
    {
        /// <summary>
        /// 注册设备通知
        /// </summary>
        /// <param name="hWnd"></param>
        /// <returns></returns>
         [DllImport("DLLUSB.dll")]
   
         public static extern int oRegisterDeviceInterface(IntPtr hWnd);

        /// <summary>
        /// 处理设备变化消息：0是无关消息；3是设备节点改变；1是插入设备，5是插入指定设备；4是移除设备，2是移除指定盘符设备，6是移除指定设备
        /// </summary>
        /// <param name="m"></param>
        /// <returns></returns>
        public static int HandleWindowMessage(ref Message m)
        {
            int rt = 0;
            // 0x0219 is WM_DEVICECHANGE, and any other message returns 0. WParam carries the
            // event: 0x0007 is a node change, 0x8000 an arrival and 0x8004 a completed removal.
            if (m.Msg == 0x0219)
            {
            int Event = m.WParam.ToInt32();
            if (Event == 0x0007)
            {
                  rt=3;
            }
            else if (Event == 0x8000)
            {

                rt=1;
                if(IsSpecialDevice(GetDeviceName(ref m)))
                   rt=5;
                }
                else if(Event == 0x8004)
                {
                 
                 rt=4;
                 if(IsListedDevice(GetDeviceName(ref m)))
                   rt=2;
                 // This runs after the listed check, so a match here overrides 2 with 6. The two
                 // ID sets share no entry, so only one of them can match.
                 if(IsSpecialDevice(GetDeviceName(ref m)))
                   rt=6;
                }
            }
            
            return rt;
        }

        private static string GetDeviceName(ref Message m)
        {
            // Called only for arrival and removal events, whose LParam points to a device
            // broadcast structure.
            DeviceBroadcastHeader oldDrive = (DeviceBroadcastHeader)Marshal.PtrToStructure(m.LParam, typeof(DeviceBroadcastHeader));
            char[] chars = new char[64];
            for (int i = 0; i < 64; ++i)
            {
                // Every second element of the 128-entry Name is taken, which gives 64 characters.
                chars[i] = oldDrive.Name[i * 2];
            }
            string a = System.Text.Encoding.Default.GetString(System.Text.Encoding.Default.GetBytes(chars));
            // Keeps characters 8 to 24, 17 in all, which is the length of an ID such as
            // VID_0771&PID_5621, and upper-cases them. The comparisons below also ignore case.
            return a.Substring(8, 17).ToUpper();
        }

          private static bool IsListedDevice(string vid)
        {
            return string.Compare(vid, "VID_0771&PID_2000", true) == 0 || string.Compare(vid, "VID_0771&PID_5620", true) == 0 || string.Compare(vid, "VID_0AB9&PID_4000", true) == 0  || string.Compare(vid, "VID_0BBA&PID_4020", true) == 0;
        }
         private static bool IsSpecialDevice(string devicename)
         {
             return string.Compare(devicename, "VID_0771&PID_5621", true) == 0;
         }

        internal struct DeviceBroadcastHeader
        {
            public uint Size;
            public uint DeviceType;
            public uint Reserved;
            public Guid ClassGuid;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 128)]
            public char[] Name;
        }
    }
}
