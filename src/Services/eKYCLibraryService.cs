/*
 * Wraps a native card library loaded by name, calling its exports through delegates that each
 * method builds from GetProcAddress. Construction loads the library; SetupUsingFirstValidReader
 * then lists the readers and stores in CurrentReader the first one that initializes and reports
 * card type 2. The card-reading methods and HasMyNumberCard all use that stored reader, so setup
 * must succeed before they are called. Native data comes back in two calls: the first, with a null
 * buffer, yields the size, and the second fills an array of that size, from which each field is
 * extracted and decoded into a string. Close terminates the reader and releases the handle.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using identity_auth_windows.Models;
using PInvoke;
using static PInvoke.Kernel32;

namespace identity_auth_windows.Services
{
    public partial class eKYCLibraryService
    {
        /// <summary>
        /// Signature for reading the basic personal data block: the PIN is marshalled as UTF-16,
        /// and the [In, Out] array lets the library write into a managed buffer. Callers pass null
        /// first to learn the size.
        /// </summary>
        private delegate int GetBasicPersonalInfoSrcData(
            int inIndex,
            [MarshalAs(UnmanagedType.LPWStr)] string inPin,
            out int ioOutSize,
            [In, Out] byte[] ioOutData,
            ref int ioSW1P,
            ref int ioSW2P);

        /// <summary>
        /// Returns the card type code; CheckInsertedCardType treats a 0 result as a reason to poll
        /// again.
        /// </summary>
        private delegate int GetCardType(int inIndex, out IntPtr ioError);

        private delegate int GetHashAlgOid(int inSrcSize, byte[] inSrcData, out int ioOutSize,
            [In, Out] byte[] ioOutData, IntPtr inIndex, out int ioOrgHexSize, out int ioOrghexOffset,
            IntPtr ioExternalCharNum);

        private delegate int GetOneOfBasicData(
            int inSrcSize,
            byte[] inSrcData,
            out int ioOutSize,
            [In, Out] byte[] ioOutData,
            IntPtr inIndex,
            out int ioOrgHexSize,
            out int ioOrghexOffset,
            IntPtr ioExternalCharNum);

        private delegate int GetOneOfSignedData(
            int inSrcSize,
            byte[] inSrcData,
            out int ioOutSize,
            [In, Out] byte[] ioOutData);

        private delegate int GetReaderIndex([MarshalAs(UnmanagedType.LPWStr)] string inReaderName, out IntPtr ioError);

        private delegate IntPtr GetReaderName(int inIndex, out IntPtr ioError);

        private delegate int GetReaderNum(out IntPtr ioError);

        /// <summary>
        /// Takes the data to be signed as a base64 string together with the PIN, and returns the
        /// signed result block through the same size-then-fill buffer pattern.
        /// </summary>
        private delegate int GetSignedResultSrcData(
            int inIndex,
            [MarshalAs(UnmanagedType.LPWStr)] string inTbsData,
            [MarshalAs(UnmanagedType.LPWStr)] string inPin,
            out int ioOutSize,
            [In, Out] byte[] ioOutData,
            ref int ioSW1P,
            ref int ioSW2P);

        /// <summary>
        /// GetFirstValidCardReader passes the stored window handle and message 0, and treats a 0
        /// return as success.
        /// </summary>
        private delegate int InitReader(int inIndex, IntPtr inHWND, uint inMsg);

        private delegate bool IsReaderSupervised(int inIndex, out IntPtr ioError);

        private delegate int TermReader(int inIndex);

        /// <summary>
        /// Native main-window handle, passed to InitReader for each reader that is tried.
        /// </summary>
        private readonly IntPtr _windowHandle;
        /// <summary>
        /// Receives the error output of each reader and card-type call; every call overwrites it.
        /// </summary>
        private IntPtr SystemError;
        /// <summary>
        /// Reader chosen by setup; it is null until a reader qualifies and again after Close.
        /// GetCardBasicInfo, GetCardSignedInfo and HasMyNumberCard read its index without a null
        /// check, so they need a selected reader.
        /// </summary>
        private SystemCardReader CurrentReader;


        /// <summary>
        /// Every export lookup goes through this handle; CardReaderInitCommand checks it for null
        /// before setup.
        /// </summary>
        public SafeLibraryHandle Handle { get; }

        public eKYCLibraryService(string libName, IntPtr wHandle)
        {
            Handle = LoadLibrary(libName);
            _windowHandle = wHandle;
        }

        public void SetupUsingFirstValidReader()
        {
            var readers = GetConnectedCardReaders();

            // With no readers, the selection step is skipped and CurrentReader stays null, so
            // HasValidCardReader returns false.
            if (readers.Count > 0) GetFirstValidCardReader(readers);
        }

        /// <summary>
        /// One SystemCardReader per reader that the library reports, in its index order.
        /// </summary>
        private List<SystemCardReader> GetConnectedCardReaders()
        {
            var numHandler = Marshal.GetDelegateForFunctionPointer<GetReaderNum>(
                GetProcAddress(Handle, "GetReaderNum"));
            var nameHandler = Marshal.GetDelegateForFunctionPointer<GetReaderName>(
                GetProcAddress(Handle, "GetReaderName"));
            var supervisedHandler = Marshal.GetDelegateForFunctionPointer<IsReaderSupervised>(
                GetProcAddress(Handle, "IsReaderSupervised"));

            var readers = new List<SystemCardReader>();
            // The count drives the loop, so a count of 0 or less gives an empty list.
            var count = numHandler(out SystemError);
            for (var i = 0; i < count; i++)
            {
                // The name comes back as a pointer to UTF-16 text.
                var reader = new SystemCardReader(i, Marshal.PtrToStringUni(nameHandler(i, out SystemError)));
                reader.supervised = supervisedHandler(i, out SystemError);
                readers.Add(reader);
            }

            return readers;
        }

        public CardBasicInfo GetCardBasicInfo(string pin)
        {
            var size = 0;
            var sw1 = 0;
            var sw2 = 0;
            var cardDataHandler = Marshal.GetDelegateForFunctionPointer<GetBasicPersonalInfoSrcData>(
                GetProcAddress(Handle, "GetBasicPersonalInfoSrcData"));

            // The first call passes a null buffer to obtain the size. A nonzero code at either
            // call makes the method return null rather than a partial result.
            var errorCode = cardDataHandler(CurrentReader.index, pin, out size, null, ref sw1, ref sw2);
            if (errorCode == 0)
            {
                var output = new byte[size];
                var resultCode = cardDataHandler(CurrentReader.index, pin, out size, output, ref sw1, ref sw2);
                if (resultCode == 0)
                {
                    var basic = new CardBasicInfo();
                    // Each field is cut from the same raw block by its own export; an empty or
                    // failed extraction returns "" and leaves that property unset.
                    var name = GetOneOfBasicDataFromPointer(size, output,
                        GetProcAddress(Handle, "GetCommonNameInWholeOutOfBasic4"));
                    if (name != null && !name.Equals("")) basic.name = name;

                    var dobSt = GetOneOfBasicDataFromPointer(size, output,
                        GetProcAddress(Handle, "GetDateOfBirthOutOfBasic4"));
                    // The birth date text must be eight digits giving year, month and day; any
                    // other form makes ParseExact throw FormatException, which reaches the caller.
                    if (dobSt != null && !dobSt.Equals(""))
                        basic.birthdate = DateTime.ParseExact(dobSt, "yyyyMMdd", CultureInfo.CurrentCulture);

                    var gender = GetOneOfBasicDataFromPointer(size, output,
                        GetProcAddress(Handle, "GetGenderOutOfBasic4"));
                    // Codes 1, 2 and 3 map to fixed Japanese labels for male, female and unknown;
                    // any other code leaves gender null.
                    if (gender != null && !gender.Equals(""))
                        switch (gender)
                        {
                            case "1":
                                basic.gender = "男性";
                                break;
                            case "2":
                                basic.gender = "女性";
                                break;
                            case "3":
                                basic.gender = "不明";
                                break;
                        }

                    var address = GetOneOfBasicDataFromPointer(size, output,
                        GetProcAddress(Handle, "GetAddressOutOfBasic4"));
                    if (address != null && !address.Equals("")) basic.address = address;

                    return basic;
                }
            }

            return null;
        }

        public CardSignedInfo GetCardSignedInfo(string pin)
        {
            var size = 0;
            var sw1 = 0;
            var sw2 = 0;
            // The data to sign is the word treasury, encoded and turned into base64 by GetTbsData.
            var tbsData = GetTbsData("treasury");
            var cardDataHandler = Marshal.GetDelegateForFunctionPointer<GetSignedResultSrcData>(
                GetProcAddress(Handle, "GetSignedResultSrcData"));

            // Same size-then-fill pattern as GetCardBasicInfo, with the base64 data and the PIN
            // sent on both calls.
            var errorCode = cardDataHandler(CurrentReader.index, tbsData, pin, out size, null, ref sw1, ref sw2);
            if (errorCode == 0)
            {
                var output = new byte[size];
                var resultCode = cardDataHandler(CurrentReader.index, tbsData, pin, out size, output, ref sw1, ref sw2);
                if (resultCode == 0)
                {
                    var signed = new CardSignedInfo();
                    var signature = GetOneOfSignedDataFromPointer(size, output,
                        GetProcAddress(Handle, "GetSignatureOutOfSignedResult"));
                    if (signature != null && !signature.Equals("")) signed.signature = signature;

                    var expectedHash = GetOneOfSignedDataFromPointer(size, output,
                        GetProcAddress(Handle, "GetExpectedHashOutOfSignedResult"));
                    if (expectedHash != null && !expectedHash.Equals("")) signed.expectedHash = expectedHash;

                    var signingCert = GetOneOfSignedDataFromPointer(size, output,
                        GetProcAddress(Handle, "GetSigningCertOutOfSignedResult"));
                    if (signingCert != null && !signingCert.Equals("")) signed.signingCert = signingCert;

                    // The hash algorithm OID uses an extractor with the basic-data signature and
                    // UTF-16 decoding, unlike the other three signed fields, which are decoded as
                    // ASCII.
                    var hashAlgOid = GetHashAlgOidFromOutput(size, output);
                    if (hashAlgOid != null && !hashAlgOid.Equals("")) signed.hashAlgOid = hashAlgOid;

                    return signed;
                }
            }

            return null;
        }

        /// <summary>
        /// Calls one basic-data extractor export twice: first with a null buffer to get dataSize,
        /// then with an array of that size. The bytes are decoded as UTF-16 little-endian and
        /// control characters are removed, so a buffer holding "A" followed by a NUL pair yields
        /// "A".
        /// </summary>
        private string GetOneOfBasicDataFromPointer(int size, byte[] output, IntPtr ptr)
        {
            var funcHandler = Marshal.GetDelegateForFunctionPointer<GetOneOfBasicData>(ptr);

            var dataSize = 0;
            int orgHexSize;
            int orgHexOffset;
            var errorCode = funcHandler(size, output, out dataSize, null, IntPtr.Zero, out orgHexSize, out orgHexOffset,
                IntPtr.Zero);
            if (errorCode == 0)
            {
                var data = new byte[dataSize];
                var resultCode = funcHandler(size, output, out dataSize, data, IntPtr.Zero, out orgHexSize,
                    out orgHexOffset, IntPtr.Zero);
                if (resultCode == 0 && data.Length != 0)
                {
                    var unicodeStr = Encoding.Unicode.GetString(data);
                    var tmp = unicodeStr.Where(c => !char.IsControl(c)).ToArray();
                    return new string(tmp);
                }
            }

            return "";
        }

        /// <summary>
        /// Encodes the text with the system default encoding and returns it as base64; for the
        /// ASCII word treasury this gives dHJlYXN1cnk= under any ASCII-compatible default.
        /// </summary>
        private string GetTbsData(string data)
        {
            var bytes = Encoding.Default.GetBytes(data);
            return Convert.ToBase64String(bytes);
        }

        /// <summary>
        /// Signed-data fields are decoded as ASCII, one byte per character; bytes above 0x7F become
        /// '?', and control characters are stripped.
        /// </summary>
        private string GetOneOfSignedDataFromPointer(int size, byte[] output, IntPtr ptr)
        {
            var funcHandler = Marshal.GetDelegateForFunctionPointer<GetOneOfSignedData>(ptr);

            var dataSize = 0;
            var errorCode = funcHandler(size, output, out dataSize, null);
            if (errorCode == 0)
            {
                var data = new byte[dataSize];
                var resultCode = funcHandler(size, output, out dataSize, data);
                if (resultCode == 0 && data.Length != 0)
                {
                    var asciiStr = Encoding.ASCII.GetString(data);
                    var tmp = asciiStr.Where(c => !char.IsControl(c)).ToArray();
                    return new string(tmp);
                }
            }

            return "";
        }

        /// <summary>
        /// Same two-call extraction as GetOneOfBasicDataFromPointer, but it looks up its own export
        /// instead of receiving a pointer.
        /// </summary>
        private string GetHashAlgOidFromOutput(int size, byte[] output)
        {
            var funcHandler = Marshal.GetDelegateForFunctionPointer<GetHashAlgOid>(
                GetProcAddress(Handle, "GetHashAlgOidOutOfSignedResult"));

            var dataSize = 0;
            int orgHexSize;
            int orgHexOffset;
            var errorCode = funcHandler(size, output, out dataSize, null, IntPtr.Zero, out orgHexSize, out orgHexOffset,
                IntPtr.Zero);
            if (errorCode == 0)
            {
                var data = new byte[dataSize];
                var resultCode = funcHandler(size, output, out dataSize, data, IntPtr.Zero, out orgHexSize,
                    out orgHexOffset, IntPtr.Zero);
                if (resultCode == 0 && data.Length != 0)
                {
                    var unicodeStr = Encoding.Unicode.GetString(data);
                    var tmp = unicodeStr.Where(c => !char.IsControl(c)).ToArray();
                    return new string(tmp);
                }
            }

            return "";
        }


        /// <summary>
        /// Tries the readers in list order: a reader that initializes with code 0 is polled for its
        /// card type, and the first one that reports 2 becomes CurrentReader and ends the search. A
        /// reader that initializes but reports another type is terminated; one that fails to
        /// initialize is not. If no reader qualifies, CurrentReader keeps its previous value.
        /// </summary>
        private void GetFirstValidCardReader(List<SystemCardReader> readers)
        {
            var funcHandler = Marshal.GetDelegateForFunctionPointer<InitReader>(
                GetProcAddress(Handle, "InitReader"));
            var termHandler = Marshal.GetDelegateForFunctionPointer<TermReader>(
                GetProcAddress(Handle, "TermReader"));
            for (var i = 0; i < readers.Count; i++)
            {
                var reader = readers[i];
                var resultCode = funcHandler(reader.index, _windowHandle, 0);
                if (resultCode == 0)
                {
                    var cardStatus = CheckInsertedCardType(reader.index);
                    if (cardStatus == 2)
                    {
                        reader.initialized = true;
                        reader.cardType = cardStatus;
                        CurrentReader = reader;
                        break;
                    }

                    termHandler(reader.index);
                }
            }
        }

        /// <summary>
        /// Polls the card type up to three times, sleeping one second before each call, and stops
        /// at the first nonzero code. For example, codes 0 then 2 give 2 after about two seconds,
        /// while three zeros give 0 after about three.
        /// </summary>
        private int CheckInsertedCardType(int i)
        {
            var trial_times = 3;
            var count = 0;
            var returnCode = 0;
            var funcHandler = Marshal.GetDelegateForFunctionPointer<GetCardType>(
                GetProcAddress(Handle, "GetCardType"));

            for (; count < trial_times && returnCode == 0; count++)
            {
                Thread.Sleep((int) TimeSpan.FromSeconds(1).TotalMilliseconds);
                returnCode = funcHandler(i, out SystemError);
            }

            return returnCode;
        }

        /// <summary>
        /// Terminates the selected reader, if any, and releases the library handle once.
        /// </summary>
        public void Close()
        {
            if (CurrentReader != null)
            {
                var termHandler = Marshal.GetDelegateForFunctionPointer<TermReader>(
                    GetProcAddress(Handle, "TermReader"));
                // Only the selected reader is terminated here; readers rejected during setup were
                // already terminated there.
                termHandler(CurrentReader.index);
                CurrentReader = null;
            }

            if (Handle != null && !Handle.IsClosed)
            {
                Handle.DangerousRelease();
                Handle.SetHandleAsInvalid();
            }
        }

        public bool HasValidCardReader()
        {
            if (CurrentReader != null) return true;

            return false;
        }

        /// <summary>
        /// Polls the selected reader again, which can take up to three seconds, and throws
        /// NullReferenceException if no reader is selected.
        /// </summary>
        public bool HasMyNumberCard()
        {
            if (CheckInsertedCardType(CurrentReader.index) == 2) return true;

            return false;
        }
    }
}
