/*
 * Calls the Windows WinVerifyTrust API with the generic Authenticode policy and returns whether a
 * file's signature is accepted. A file-info struct holding the path is copied into unmanaged
 * memory and pointed to from the trust-data struct that is passed to the API. The unmanaged copy
 * is always released in finally, and any result other than zero or any exception counts as not
 * verified.
 */
using System;
using System.Runtime.InteropServices;

namespace SyreBex.Utils.Helpers
{
    /// <summary>
    /// 数字签名验证：由 Windows 的 WinVerifyTrust 验证文件的 Authenticode 签名
    /// </summary>
    public class VerifyDigitalSignatureHelper
    {
        /// <summary>
        /// WINTRUST_ACTION_GENERIC_VERIFY_V2
        /// </summary>
        private static readonly Guid GenericVerifyV2 = new Guid("00AAC56B-CD44-11d0-8CC2-00C04FC295EE");

        /// <summary>
        /// No UI is shown by WinVerifyTrust.
        /// </summary>
        private const uint WTD_UI_NONE = 2;
        /// <summary>
        /// No revocation check is requested.
        /// </summary>
        private const uint WTD_REVOKE_NONE = 0;
        /// <summary>
        /// The union in WinTrustData holds a file description, so pFile is read.
        /// </summary>
        private const uint WTD_CHOICE_FILE = 1;
        /// <summary>
        /// No state handle is kept, so nothing has to be closed after the call.
        /// </summary>
        private const uint WTD_STATEACTION_IGNORE = 0;

        /// <summary>
        /// With the Unicode charset the path is marshaled as a UTF-16 string pointer.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private struct WinTrustFileInfo
        {
            /// <summary>
            /// WinVerifyTrust reads the size the caller passes, so this must hold the struct's
            /// marshaled size.
            /// </summary>
            public uint cbStruct;
            [MarshalAs(UnmanagedType.LPWStr)]
            public string pcwszFilePath;
            /// <summary>
            /// Zero, so the file is opened by its path.
            /// </summary>
            public IntPtr hFile;
            /// <summary>
            /// Zero, so no subject type is specified by the caller.
            /// </summary>
            public IntPtr pgKnownSubject;
        }

        /// <summary>
        /// The field order must follow the native WINTRUST_DATA layout, because marshaling copies
        /// the fields in declaration order.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private struct WinTrustData
        {
            /// <summary>
            /// Set to the marshaled size of this struct before the call.
            /// </summary>
            public uint cbStruct;
            public IntPtr pPolicyCallbackData;
            public IntPtr pSIPClientData;
            public uint dwUIChoice;
            public uint fdwRevocationChecks;
            public uint dwUnionChoice;
            /// <summary>
            /// Points to the unmanaged copy of WinTrustFileInfo.
            /// </summary>
            public IntPtr pFile;
            public uint dwStateAction;
            public IntPtr hWVTStateData;
            public IntPtr pwszURLReference;
            public uint dwProvFlags;
            public uint dwUIContext;
            public IntPtr pSignatureSettings;
        }

        /// <summary>
        /// ExactSpelling means the export is looked up by exactly this name. LPStruct passes the
        /// Guid by pointer.
        /// </summary>
        [DllImport("wintrust.dll", ExactSpelling = true, CharSet = CharSet.Unicode)]
        private static extern uint WinVerifyTrust(IntPtr hwnd, [MarshalAs(UnmanagedType.LPStruct)] Guid pgActionID, ref WinTrustData pWVTData);

        /// <summary>
        /// 文件带有效的数字签名时返回 true；没有签名、签名无效、文件不存在或无法验证（如系统没有 WinVerifyTrust）时返回 false
        /// </summary>
        public static bool VerifyDigitalSignature(string filePath)
        {
            IntPtr fileInfoPtr = IntPtr.Zero;
            try
            {
                WinTrustFileInfo fileInfo = new WinTrustFileInfo
                {
                    cbStruct = (uint)Marshal.SizeOf(typeof(WinTrustFileInfo)),
                    pcwszFilePath = filePath
                };
                // pFile is a raw pointer, so the struct has to live in unmanaged memory for the
                // length of the call.
                fileInfoPtr = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(WinTrustFileInfo)));
                // fDeleteOld is false because the block is fresh and holds nothing to free.
                Marshal.StructureToPtr(fileInfo, fileInfoPtr, false);

                WinTrustData data = new WinTrustData
                {
                    cbStruct = (uint)Marshal.SizeOf(typeof(WinTrustData)),
                    dwUIChoice = WTD_UI_NONE,
                    fdwRevocationChecks = WTD_REVOKE_NONE,
                    dwUnionChoice = WTD_CHOICE_FILE,
                    pFile = fileInfoPtr,
                    dwStateAction = WTD_STATEACTION_IGNORE
                };
                // A zero window handle means no parent window.
                uint result = WinVerifyTrust(IntPtr.Zero, GenericVerifyV2, ref data);
                // Zero means the signature was accepted, and any other code is logged in eight hex
                // digits, such as 255 shown as 000000FF.
                if (result != 0)
                {
                    LogHelper.WriteErrorLog("[VerifyDigitalSignature]" + filePath + " result:0x" + result.ToString("X8"));
                }
                return result == 0;
            }
            catch (Exception ex)
            {
                // Also covers a system without wintrust.dll or the export, and gives false.
                LogHelper.WriteErrorLog("[VerifyDigitalSignature]" + filePath + " " + ex.Message);
                return false;
            }
            finally
            {
                if (fileInfoPtr != IntPtr.Zero)
                {
                    // This frees the path string that StructureToPtr allocated inside the block,
                    // so it must run before FreeHGlobal releases the block itself.
                    Marshal.DestroyStructure(fileInfoPtr, typeof(WinTrustFileInfo));
                    Marshal.FreeHGlobal(fileInfoPtr);
                }
            }
        }
    }
}
