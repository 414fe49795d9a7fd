// Stand-in for the Unikey.Net dongle library (a USB licence key, a device that cannot be had here).
// No dongle is ever present: the search finds none and every other call fails, as the callers handle.
using System;

namespace Unikey.Net.Apis
{
    public static class UnikeyAppApis
    {
        // Status returned when no key is plugged in (the callers only test for 0 = success).
        public const Int64 NoDeviceFound = 3;

        public static Int64 UniKey_Find(out Int64[] handles, out Int64[] hardwareIds, ref Int64 found)
        {
            handles = new Int64[0];
            hardwareIds = new Int64[0];
            found = 0;
            return NoDeviceFound;
        }

        public static Int64 UniKey_Logoff(ref Int64 handle) { return NoDeviceFound; }
        public static Int64 UniKey_User_Logon(Int64 handle, Int64 password1, Int64 password2) { return NoDeviceFound; }
        public static Int64 UniKey_Vender_Logon(Int64 handle, Int64 password1, Int64 password2, Int64 password3, Int64 password4) { return NoDeviceFound; }
        public static Int64 UniKey_Read_Memory(Int64 handle, Int64 address, Int64 length, byte[] buffer) { return NoDeviceFound; }
        public static Int64 UniKey_Write_Memory(Int64 handle, Int64 address, Int64 length, byte[] buffer) { return NoDeviceFound; }
        public static Int64 UniKey_Read_SoftID(Int64 handle, ref Int64 value) { return NoDeviceFound; }
        public static Int64 UniKey_Read_UpdateTag(Int64 handle, ref Int64 value) { return NoDeviceFound; }
        public static Int64 UniKey_Write_UpdateTag(Int64 handle, Int64 updateTag) { return NoDeviceFound; }
    }
}
