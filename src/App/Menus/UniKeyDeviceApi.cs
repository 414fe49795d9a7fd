/*
 * Thin wrappers over the Unikey.Net library calls that turn the library's Int64 results into
 * UInt32 status codes. Zero means success to LicenseReader. Convert.ToUInt32 throws
 * OverflowException for a negative or out-of-range status. Most wrappers pass the handle and
 * values through unchanged. FindDevice, Logoff, ReadSoftId and ReadUpdateTag copy library outputs
 * back into their ref parameters.
 */
using System;
namespace App.Menus
{
    class UniKeyDeviceApi
    {
        //........Unikey API
        //........UniKey_Find
        internal static UInt32 FindDevice(ref Int64 handle, ref Int64 hardwareId, ref UInt32 count)
        {
            Int64[] handles, hardwareIds;
            Int64 found = 0;
            // The library returns arrays of every device found. Only index 0 is kept, and 0 is
            // stored when an array is empty, so callers must rely on the status to detect failure.
            Int64 status = Unikey.Net.Apis.UnikeyAppApis.UniKey_Find(out handles, out hardwareIds, ref found);
            if (handles.Length > 0)
                handle = handles[0];
            else
                handle = 0;
            if (hardwareIds.Length > 0)
                hardwareId = hardwareIds[0];
            else
                hardwareId = 0;
            return Convert.ToUInt32(status);
        }
        //........UniKey_Logoff
        internal static UInt32 Logoff(ref Int64 handle)
        {
            Int64 currentHandle = handle;
            Int64 status = Unikey.Net.Apis.UnikeyAppApis.UniKey_Logoff(ref currentHandle);
            // The library may update the handle, so the value is copied back to the caller.
            handle = currentHandle;
            return Convert.ToUInt32(status);
        }
        //........UniKey_Read_Memory
        internal static UInt32 ReadMemory(ref Int64 handle, ref UInt16 address, ref UInt16 length, byte[] buffer)
        {
            // The UInt16 address and length are widened to Int64. The buffer must hold at least
            // length bytes, as ReadLicense makes sure by sizing it from the length.
            return Convert.ToUInt32(Unikey.Net.Apis.UnikeyAppApis.UniKey_Read_Memory(handle, Convert.ToInt64(address), Convert.ToInt64(length), buffer));
        }
        //........UniKey_User_Logon
        internal static UInt32 UserLogon(ref Int64 handle, ref UInt16 password1, ref UInt16 password2)
        {
            return Convert.ToUInt32(Unikey.Net.Apis.UnikeyAppApis.UniKey_User_Logon(handle, password1, password2));
        }
        //........UniKey_Write_Memory
        internal static UInt32 WriteMemory(ref Int64 handle, ref UInt16 address, ref UInt16 length, byte[] buffer)
        {
            return Convert.ToUInt32(Unikey.Net.Apis.UnikeyAppApis.UniKey_Write_Memory(handle, Convert.ToInt64(address), Convert.ToInt64(length), buffer));
        }
        //........UniKey_Vender_Logon
        internal static UInt32 VendorLogon(ref Int64 handle, ref UInt16 password1, ref UInt16 password2, ref UInt16 password3, ref UInt16 password4)
        {
            return Convert.ToUInt32(Unikey.Net.Apis.UnikeyAppApis.UniKey_Vender_Logon(handle, password1, password2, password3, password4));
        }
        //........UniKey_Read_SoftID
        internal static UInt32 ReadSoftId(ref Int64 handle, ref UInt32 softId)
        {
            Int64 value = Convert.ToInt64(softId);
            // The soft ID goes through an Int64 temporary because the library takes an Int64 by
            // reference. Convert.ToUInt32 throws if the returned value does not fit.
            UInt32 status = Convert.ToUInt32(Unikey.Net.Apis.UnikeyAppApis.UniKey_Read_SoftID(handle, ref value));
            softId = Convert.ToUInt32(value);
            return status;
        }
        //........UniKey_Read_UpdateTag
        internal static UInt32 ReadUpdateTag(ref Int64 handle, ref UInt32 updateTag)
        {
            Int64 value = Convert.ToInt64(updateTag);
            // Same round trip as ReadSoftId. ReadLicense treats the result as a byte count for the
            // next memory read.
            UInt32 status = Convert.ToUInt32(Unikey.Net.Apis.UnikeyAppApis.UniKey_Read_UpdateTag(handle, ref value));
            updateTag = Convert.ToUInt32(value);
            return status;
        }
        //........UniKey_Write_UpdateTag
        internal static UInt32 WriteUpdateTag(ref Int64 handle, ref UInt32 updateTag)
        {
            return Convert.ToUInt32(Unikey.Net.Apis.UnikeyAppApis.UniKey_Write_UpdateTag(handle, Convert.ToInt64(updateTag)));
        }
    }
}
