/*
 * Drives a TWAIN scanner through the twain_32.dll source manager for a Windows Forms window.
 * SetWindowHandle opens the manager and loads the default source, SelectSource lets the user pick
 * another, and SetEnabled opens and enables it. Each window message then goes through
 * HandleMessage, which copies it into an unmanaged buffer for the source and maps the returned
 * code to a Level. GetPendingPages collects waiting images, and ApplyEventCode closes the source
 * after a close request. Non-zero Id fields in the two identities, plus the enabled flag, record
 * what is open, and Release closes everything and frees the buffer.
 */
using System;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using App.Access;
using App.Levels;
using App.Results;
using App.Status;
using Codes;
using InteropLayouts;
using PackedStructs;
using TwainNative;

namespace TwainScanner
{
    public class ScanController
    {
        /// <summary>
        /// Every DsmEntry and DsEntry declaration binds the same export, ordinal 1, and they differ
        /// only in how the last argument is marshalled. Calls given IntPtr.Zero as destination
        /// address the manager, and calls given sourceIdentity address the open source.
        /// </summary>
        [DllImport("twain_32.dll", EntryPoint = "#1")]
        private static extern StatusCode DsmEntryParent([In] [Out] TwainIdentity origin, [In] IntPtr destination, AccessFlags group, ResultCode dataType, CodeKind message, ref IntPtr data);

        [DllImport("twain_32.dll", EntryPoint = "#1")]
        private static extern StatusCode DsmEntryIdentity([In] [Out] TwainIdentity origin, [In] IntPtr destination, AccessFlags group, ResultCode dataType, CodeKind message, [In] [Out] TwainIdentity data);

        [DllImport("twain_32.dll", EntryPoint = "#1")]
        private static extern StatusCode DsmEntryEvent([In] [Out] TwainIdentity origin, [In] IntPtr destination, AccessFlags group, ResultCode dataType, CodeKind message, [In] [Out] TwainEvent data);

        [DllImport("twain_32.dll", EntryPoint = "#1")]
        private static extern StatusCode DsEntryHeader([In] [Out] TwainIdentity origin, [In] [Out] TwainIdentity destination, AccessFlags group, ResultCode dataType, CodeKind message, NativeLayout.NativeHeader data);

        [DllImport("twain_32.dll", EntryPoint = "#1")]
        private static extern StatusCode DsEntryMessage([In] [Out] TwainIdentity origin, [In] [Out] TwainIdentity destination, AccessFlags group, ResultCode dataType, CodeKind message, ref WinMessage data);

        [DllImport("twain_32.dll", EntryPoint = "#1")]
        private static extern StatusCode DsEntryEvent([In] [Out] TwainIdentity origin, [In] TwainIdentity destination, AccessFlags group, ResultCode dataType, CodeKind message, [In] [Out] TwainEvent data);

        [DllImport("twain_32.dll", EntryPoint = "#1")]
        private static extern StatusCode DsEntryImageInfo([In] [Out] TwainIdentity origin, [In] TwainIdentity destination, AccessFlags group, ResultCode dataType, CodeKind message, [In] [Out] TwainImageInfo data);

        [DllImport("twain_32.dll", EntryPoint = "#1")]
        private static extern StatusCode DsEntryNativeHeader([In] [Out] TwainIdentity origin, [In] TwainIdentity destination, AccessFlags group, ResultCode dataType, CodeKind message, [In] [Out] Interop.NativeHeader data);

        [DllImport("twain_32.dll", EntryPoint = "#1")]
        private static extern StatusCode DsEntryHandle([In] [Out] TwainIdentity origin, [In] TwainIdentity destination, AccessFlags group, ResultCode dataType, CodeKind message, ref IntPtr data);

        [DllImport("twain_32.dll", EntryPoint = "#1")]
        private static extern StatusCode DsEntryPacked([In] [Out] TwainIdentity origin, [In] TwainIdentity destination, AccessFlags group, ResultCode dataType, CodeKind message, ref PackedHeader data);

        [DllImport("kernel32.dll", EntryPoint = "GlobalAlloc", ExactSpelling = true)]
        internal static extern IntPtr GlobalAlloc(int flags, int bytes);

        [DllImport("kernel32.dll", EntryPoint = "GlobalLock", ExactSpelling = true)]
        internal static extern IntPtr GlobalLock(IntPtr block);

        [DllImport("kernel32.dll", EntryPoint = "GlobalUnlock", ExactSpelling = true)]
        internal static extern bool GlobalUnlock(IntPtr block);

        [DllImport("kernel32.dll", EntryPoint = "GlobalFree", ExactSpelling = true)]
        internal static extern IntPtr GlobalFree(IntPtr block);

        /// <summary>
        /// These report the cursor position and time of the last message taken from the thread's
        /// queue, which HandleMessage copies into scanState.
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "GetMessagePos", ExactSpelling = true)]
        private static extern int GetMessagePos();

        [DllImport("user32.dll", EntryPoint = "GetMessageTime", ExactSpelling = true)]
        private static extern int GetMessageTime();

        [DllImport("gdi32.dll", EntryPoint = "GetDeviceCaps", ExactSpelling = true)]
        private static extern int GetDeviceCaps(IntPtr dc, int index);

        /// <summary>
        /// CharSet.Auto selects the wide-character CreateDC on Unicode Windows.
        /// </summary>
        [DllImport("gdi32.dll", EntryPoint = "CreateDC", CharSet = CharSet.Auto)]
        private static extern IntPtr CreateDC(string driver, string device, string output, IntPtr initData);

        [DllImport("gdi32.dll", EntryPoint = "DeleteDC", ExactSpelling = true)]
        private static extern bool DeleteDC(IntPtr dc);

        public ScanController()
        {
            // The version block travels inside appIdentity and is built from the two private
            // constants.
            TwainVersion version = new TwainVersion { MajorNum = 1, MinorNum = 0, Language = LanguageCode, Country = CountryCode, Info = "1.0" };
            // Id stays zero until opening the manager fills it in, and SelectSource and Release
            // treat a zero Id as a closed manager.
            appIdentity = new TwainIdentity { Id = IntPtr.Zero, Version = version, ProtocolMajor = 1, ProtocolMinor = 9, SupportedGroups = (int)(AccessFlags.Control | AccessFlags.Image), Manufacturer = "TwainGui", ProductFamily = "TwainGui", ProductName = "TwainGui" };
            sourceIdentity = new TwainIdentity();
            // The buffer is sized for ScanState because HandleMessage writes one ScanState into it
            // for each message; Release frees it.
            eventMessage.MessagePointer = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(ScanState)));
        }

        public bool IsEnabled() => enabled;

        /// <summary>
        /// Closes any open source; with true, opens the current source and enables it with its own
        /// user interface, and closes it again when either step fails.
        /// </summary>
        public void SetEnabled(bool enable)
        {
            ClearState();
            // Short-circuiting means that with false only ClearState runs and OpenDs is never
            // called; OpenDs fills sourceIdentity, including its Id.
            if (!enable || DsmEntryIdentity(appIdentity, IntPtr.Zero, AccessFlags.Control, ResultCode.Identity, CodeKind.OpenDs, sourceIdentity) != StatusCode.Success)
            {
                return;
            }
            // ShowUI and ModalUI are both 1, and the parent is the handle stored by
            // SetWindowHandle, so it should be called first.
            NativeLayout.NativeHeader ui = new NativeLayout.NativeHeader { ShowUI = ToShortFlag(true), ModalUI = ToShortFlag(true), ParentHand = windowHandle };
            enabled = DsEntryHeader(appIdentity, sourceIdentity, AccessFlags.Control, ResultCode.UserInterface, CodeKind.EnableDs, ui) == StatusCode.Success;
            if (!enabled)
            {
                ClearState();
            }
        }

        /// <summary>
        /// Opens the source manager for the window and loads the default source; the manager is
        /// closed again when there is none.
        /// </summary>
        public void SetWindowHandle(IntPtr handle)
        {
            windowHandle = handle;
            // The manager is closed again only when it opened and GetDefault then failed; if
            // OpenDsm itself fails, nothing is undone.
            if (DsmEntryParent(appIdentity, IntPtr.Zero, AccessFlags.Control, ResultCode.Parent, CodeKind.OpenDsm, ref windowHandle) == StatusCode.Success
                && DsmEntryIdentity(appIdentity, IntPtr.Zero, AccessFlags.Control, ResultCode.Identity, CodeKind.GetDefault, sourceIdentity) != StatusCode.Success)
            {
                DsmEntryParent(appIdentity, IntPtr.Zero, AccessFlags.Control, ResultCode.Parent, CodeKind.CloseDsm, ref windowHandle);
                // Zeroing the Id makes SelectSource reopen the manager later.
                appIdentity.Id = IntPtr.Zero;
            }
        }

        /// <summary>
        /// Disables and closes an open source. Its Id goes back to zero, so HandleMessage answers
        /// NotSourceEvent again.
        /// </summary>
        public void ClearState()
        {
            // A zero source Id means no source is open, so there is nothing to disable or close
            // and only the flag is reset.
            if (!IsSameHandle(sourceIdentity.Id, IntPtr.Zero))
            {
                if (enabled)
                {
                    // DisableDs is sent only while enabled, and always before CloseDs.
                    DsEntryHeader(appIdentity, sourceIdentity, AccessFlags.Control, ResultCode.UserInterface, CodeKind.DisableDs, new NativeLayout.NativeHeader());
                }
                DsmEntryIdentity(appIdentity, IntPtr.Zero, AccessFlags.Control, ResultCode.Identity, CodeKind.CloseDs, sourceIdentity);
                // The Id is reset here whatever CloseDs returns, so the loops and checks keyed on
                // it stop treating the source as open.
                sourceIdentity.Id = IntPtr.Zero;
            }
            enabled = false;
        }

        public void Release()
        {
            ClearState();
            // CloseDsm is sent even when the manager was never opened, and its result is ignored.
            DsmEntryParent(appIdentity, IntPtr.Zero, AccessFlags.Control, ResultCode.Parent, CodeKind.CloseDsm, ref windowHandle);
            appIdentity.Id = IntPtr.Zero;
            // The message buffer is freed and its pointer zeroed.
            ReleaseHandle(eventMessage.MessagePointer);
            eventMessage.MessagePointer = IntPtr.Zero;
        }

        /// <summary>
        /// Takes every pending page as a DIB handle. On a failure the source is closed and the
        /// pages taken so far are returned.
        /// </summary>
        public System.Collections.ArrayList GetPendingPages()
        {
            // Each entry is a boxed IntPtr holding a DIB handle from the native transfer; the
            // handles are not freed here.
            System.Collections.ArrayList pages = new System.Collections.ArrayList();
            PackedHeader pending = new PackedHeader();
            // The loop ends when the source is closed, on a failure, or when no transfers remain.
            while (!IsSameHandle(sourceIdentity.Id, IntPtr.Zero))
            {
                IntPtr dib = IntPtr.Zero;
                // Image info must succeed first, and the native transfer counts only when it
                // returns TransferDone rather than Success.
                if (DsEntryImageInfo(appIdentity, sourceIdentity, AccessFlags.Image, ResultCode.ImageInfo, CodeKind.Get, new TwainImageInfo()) != StatusCode.Success
                    || DsEntryHandle(appIdentity, sourceIdentity, AccessFlags.Image, ResultCode.ImageNativeTransfer, CodeKind.Get, ref dib) != StatusCode.TransferDone)
                {
                    ClearState();
                    break;
                }
                pages.Add(dib);
                // EndTransfer acknowledges the page just taken and writes the number of transfers
                // still waiting into pending.Code.
                if (DsEntryPacked(appIdentity, sourceIdentity, AccessFlags.Control, ResultCode.PendingTransfers, CodeKind.EndTransfer, ref pending) != StatusCode.Success)
                {
                    ClearState();
                    break;
                }
                // Zero waiting transfers ends the loop with the source still open; any other count
                // fetches the next page.
                if (pending.Code == 0)
                {
                    break;
                }
            }
            return pages;
        }

        /// <summary>
        /// Turns one window message into a scanner event level. It returns NotSourceEvent when the
        /// driver call returns NotDsEvent, TransferReady to DeviceEvent for message codes 257 to
        /// 260, and NoMessage for anything else.
        /// </summary>
        public Level HandleMessage(ref System.Windows.Forms.Message message)
        {
            // With no source open, no driver call is made at all.
            if (IsSameHandle(sourceIdentity.Id, IntPtr.Zero))
            {
                return Level.NotSourceEvent;
            }

            int position = GetMessagePos();
            scanState.WindowHandle = message.HWnd;
            scanState.MessageId = message.Msg;
            scanState.WParam = message.WParam;
            scanState.LParam = message.LParam;
            scanState.Time = GetMessageTime();
            // The packed position keeps x in the low 16 bits and y in the high 16 bits. For
            // example, 0x00C80064 gives x 100 and y 200, and a low word of 0xFFF6 gives x -10
            // through the short cast.
            scanState.PointX = (short)position;
            // Both checks always return true, so PointY is set and the struct is copied into the
            // unmanaged buffer on every call.
            if (CheckPreconditions() && CanProceed())
            {
                scanState.PointY = (short)(position >> 16);
                SendMessageTo(scanState, eventMessage.MessagePointer, false);
            }

            // The code is cleared first so a value left by the previous message is not read again
            // if the driver sets none.
            eventMessage.MessageCode = 0;
            StatusCode result = DsEntryMessage(appIdentity, sourceIdentity, AccessFlags.Control, ResultCode.Event, CodeKind.ProcessEvent, ref eventMessage);
            if (result == StatusCode.NotDsEvent)
            {
                return Level.NotSourceEvent;
            }
            if (eventMessage.MessageCode == 257)
            {
                return Level.TransferReady;
            }
            if (eventMessage.MessageCode == 258)
            {
                return Level.CloseRequest;
            }
            if (eventMessage.MessageCode == 259)
            {
                return Level.CloseOk;
            }
            if (eventMessage.MessageCode == 260)
            {
                return Level.DeviceEvent;
            }
            return Level.NoMessage;
        }

        /// <summary>
        /// Lets the user pick the source, opening the source manager first when it is closed.
        /// </summary>
        public void SelectSource()
        {
            // A zero application Id means the manager is closed, so it is opened with the stored
            // window handle before the selection dialog.
            if (IsSameHandle(appIdentity.Id, IntPtr.Zero))
            {
                DsmEntryParent(appIdentity, IntPtr.Zero, AccessFlags.Control, ResultCode.Parent, CodeKind.OpenDsm, ref windowHandle);
            }
            // On success the chosen source's identity replaces sourceIdentity, which SetEnabled
            // then opens; the result is not checked.
            DsmEntryIdentity(appIdentity, IntPtr.Zero, AccessFlags.Control, ResultCode.Identity, CodeKind.UserSelect, sourceIdentity);
        }

        /// <summary>
        /// Closes the source when the last HandleMessage left a close request (258) or close ok
        /// (259).
        /// </summary>
        public void ApplyEventCode()
        {
            // The code read here is whatever the most recent HandleMessage left, so this should
            // follow that call for the same message.
            if (eventMessage.MessageCode == 258 || eventMessage.MessageCode == 259)
            {
                ClearState();
            }
        }

        /// <summary>
        /// The screen's colour depth: bits per pixel (12) times planes (14).
        /// </summary>
        public static int GetScreenColorDepth()
        {
            IntPtr dc = CreateDC("DISPLAY", null, null, IntPtr.Zero);
            // For example, 32 bits per pixel on 1 plane gives 32.
            int bits = GetDeviceCaps(dc, 12) * GetDeviceCaps(dc, 14);
            DeleteDC(dc);
            return bits;
        }

        internal static bool CanProceed() => true;

        internal static bool CheckPreconditions() => true;

        /// <summary>
        /// The argument must come from Marshal.AllocHGlobal, as the message buffer does.
        /// </summary>
        internal static void ReleaseHandle(IntPtr handle) => Marshal.FreeHGlobal(handle);

        internal static void DisposeObject(object value) => (value as IDisposable)?.Dispose();

        /// <summary>
        /// Converts a flag to the 1 or 0 short used for ShowUI and ModalUI.
        /// </summary>
        internal static short ToShortFlag(bool value) => (short)(value ? 1 : 0);

        internal static int CompareObjects(object first, object second) => System.Collections.Comparer.Default.Compare(first, second);

        internal static void SendMessageTo(object structure, IntPtr pointer, bool deleteOld) => Marshal.StructureToPtr(structure, pointer, deleteOld);

        /// <summary>
        /// Plain pointer equality, used throughout to test an Id against zero.
        /// </summary>
        internal static bool IsSameHandle(IntPtr first, IntPtr second) => first == second;

        private const short CountryCode = 1;

        private const short LanguageCode = 13;

        /// <summary>
        /// True only after EnableDs succeeds and until ClearState runs, and ClearState uses it to
        /// decide whether DisableDs is needed.
        /// </summary>
        private bool enabled;

        /// <summary>
        /// Passed by reference to OpenDsm and CloseDsm, and used as the parent of the source's user
        /// interface.
        /// </summary>
        private IntPtr windowHandle;

        private TwainIdentity appIdentity;

        private TwainIdentity sourceIdentity;

        /// <summary>
        /// Holds the pointer to the unmanaged message buffer and the code the source returns from
        /// ProcessEvent; the same instance is reused for every message.
        /// </summary>
        private WinMessage eventMessage;

        /// <summary>
        /// A reused copy of the current window message, marshalled into eventMessage's buffer on
        /// each HandleMessage call.
        /// </summary>
        private ScanState scanState;

        /// <summary>
        /// The 4-byte-packed sequential layout fixes the unmanaged image that
        /// Marshal.StructureToPtr writes, in the field order HandleMessage fills.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 4)]
        internal struct ScanState
        {
            public IntPtr WindowHandle;

            public int MessageId;

            public IntPtr WParam;

            public IntPtr LParam;

            public int Time;

            /// <summary>
            /// Although stored as ints, both coordinates come from a short cast and so are
            /// sign-extended 16-bit values.
            /// </summary>
            public int PointX;

            public int PointY;
        }
    }
}
