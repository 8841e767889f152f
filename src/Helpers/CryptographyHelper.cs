/*
 * Converts strings to and from Base64 by calling two exports of a native library. Text goes in as
 * UTF-8 bytes, and the native result pointer is read back as a UTF-8 string. Null or empty input
 * returns an empty string without calling the library. ConfigurationHelper stores scanner names in
 * this encoded form and compares names by encoding the candidate first.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace CreateSource.Helpers
{
    class CryptographyHelper
    {
        /// <summary>
        /// Both entry points use the cdecl convention and return a pointer to a native string,
        /// which the string overloads below convert.
        /// </summary>
        [DllImport(@"C:\Windows\twain_32\KDSTWAIN\KmCryptLib.dll", EntryPoint = "Base64Encode", CallingConvention = CallingConvention.Cdecl)]
        internal static extern IntPtr Base64Encode(byte[] str);
        [DllImport(@"C:\Windows\twain_32\KDSTWAIN\KmCryptLib.dll", EntryPoint = "Base64Decode", CallingConvention = CallingConvention.Cdecl)]
        internal static extern IntPtr Base64Decode(byte[] str);
        public string Base64Encode(string plaintext)
        {
            // Check if string is blank/empty before proceeding
            if (plaintext == null || plaintext == String.Empty)
                return String.Empty;
            // An equal input string always gives an equal encoded string, so callers can compare
            // encoded names directly.
            return Marshal.PtrToStringUTF8(Base64Encode(Encoding.UTF8.GetBytes(plaintext)));
        }
        public string Base64Decode(string Base64_str)
        {
            // Check if string is blank/empty before proceeding
            if (Base64_str == null || Base64_str == String.Empty)
                return string.Empty;
            return Marshal.PtrToStringUTF8(Base64Decode(Encoding.UTF8.GetBytes(Base64_str)));
        }

    }
}
