using System;
using System.Runtime.InteropServices;

namespace PrileNor
{
    /// <summary>
    /// Every import except NSK_DeviceInit and NSK_DeviceClose reports ERROR_NO_INITIAL until
    /// NSK_DeviceInit has succeeded, so call it first and call NSK_DeviceClose when done.
    /// </summary>
    class NiskNVRAM
    {
        /// <summary>
        /// The DLL is found by the usual Windows search order at the first call, not at startup, so
        /// a missing file shows up then as DllNotFoundException.
        /// </summary>
        public const string NISKNVRAM_DLL = "NiskNVRAM.dll";                    // NiskNVRAM dll 使用名稱
        /// <summary>
        /// This is static and not const, so it can be changed at run time; code that sizes arrays
        /// from it sees the value current at that moment.
        /// </summary>
        public static int MAX_NVRAM_DEVICE_NUMBER = 16;
        /// <summary>
        /// Success is compared against this value, but the comments on the imports also allow 22000
        /// as a success result, so a check for zero alone may treat that result as a failure.
        /// </summary>
        public static int RETURN_SUCCESS = 0;
        /// <summary>
        /// The error codes are negative ints from the native side seen as unsigned, so 0xfffffff0
        /// is -16 and each code after it is one higher, up to 0xfffffff8 for -8; compare returned
        /// UInt32 values with these constants, not with negative literals.
        /// </summary>
        public const UInt32 ERROR_READ_OFFSET_SIZE = 0xfffffff0;      //-16;      // Read Size 與 Offset 相加後大於限制值
        public const UInt32 ERROR_WRITE_OFFSET_SIZE = 0xfffffff1;     //-15;      // Write Size 與 Offset 相加後大於限制值
        public const UInt32 ERROR_NO_INITIAL = 0xfffffff2;            //-14;      // 無執行到 Initial
        public const UInt32 ERROR_INVALID_HANDLE_VALUE = 0xfffffff3;  //-13;      // HANDLE 創建失敗
        public const UInt32 ERROR_INITIAL_MORE_THAN_ONETIME = 0xfffffff4;//-12;   // Initialize 被重複執行
        public const UInt32 ERROR_INITIAL_INTERNAL_ERR = 0xfffffff5;  //-11;      // Initialize 內部錯誤
        public const UInt32 ERROR_NO_THIS_DEVICE = 0xfffffff6;        //-10 ;     // 無有這設備
        public const UInt32 ERROR_FILE_OPEN = 0xfffffff7;             // -9 ;     // file 打開失敗
        public const UInt32 ERROR_INPUT_FILENAME_EXTENSION = 0xfffffff8;// -8 ;   // 輸入的檔名副檔名錯誤 (Flash Loader Save 的檔案其副檔名只能是.nvram.bin）



        // NSK_DeviceInit 進行NVRAM 設備初始化
        // 成功回傳 OK 或 22000
        // error 回傳 Error Code
        [DllImport(NISKNVRAM_DLL, EntryPoint = "NSK_DeviceInit")]
        public extern static UInt32 NSK_DeviceInit();

        // NSK_GetDeviceInfo 取得各裝置 BusNum, DeviceNum, FuncNum
        // 成功回傳 OK 或 22000
        // error 回傳 Error Code
        [DllImport(NISKNVRAM_DLL, EntryPoint = "NSK_GetDeviceInfo")]
        public extern static UInt32 NSK_GetDeviceInfo(UInt32 Device_Id, ref DEVICE_INFO_T pInfo);

        // NSK_GetDeviceCount 取得裝置個數
        // 成功回傳 OK 或 22000
        // error 回傳 Error Code (NSK_DeviceInit 未執行)
        [DllImport(NISKNVRAM_DLL, EntryPoint = "NSK_GetDeviceCount")]
        public extern static UInt32 NSK_GetDeviceCount(ref UInt32 count);

        // NSK_DeviceClose 進行關閉設備
        // 成功回傳 OK 或 22000
        // error 回傳 Error Code
        [DllImport(NISKNVRAM_DLL, EntryPoint = "NSK_DeviceClose")]
        public extern static UInt32 NSK_DeviceClose();

        // NSK_GetFirmwareVersion 取得各NVRAM的FIRMWARE 版本
        // 成功回傳 OK 或 22000
        // error 回傳 Error Code ( NSK_DeviceInit 未執行)
        [DllImport(NISKNVRAM_DLL, EntryPoint = "NSK_GetFirmwareVersion")]
        public extern static UInt32 NSK_GetFirmwareVersion(UInt32 Device_Id, ref UInt32 version);

        // NSK_GetHardwareVersion 取得NVRAM之HARDWARE 版本
        // 成功回傳 OK 或 22000
        // error 回傳 Error Code ( NSK_DeviceInit 未執行)
        [DllImport(NISKNVRAM_DLL, EntryPoint = "NSK_GetHardwareVersion")]
        public extern static UInt32 NSK_GetHardwareVersion(UInt32 Device_Id, ref UInt32 version);

        // NSK_GetDriverVersion 取得NiskNVRAM Driver 版本
        // 成功回傳 OK 或 22000
        // error 回傳 Error Code ( NSK_DeviceInit 未執行)
        [DllImport(NISKNVRAM_DLL, EntryPoint = "NSK_GetDriverVersion")]
        public extern static UInt32 NSK_GetDriverVersion(UInt32 Device_Id, ref UInt32 version);

        // NSK_GetLibraryVersion 取得NiskNVRAM DLL 版本 
        // 成功回傳 OK 或 22000
        // error 回傳 Error Code ( NSK_DeviceInit 未執行)
        [DllImport(NISKNVRAM_DLL, EntryPoint = "NSK_GetLibraryVersion")]
        public extern static UInt32 NSK_GetLibraryVersion(UInt32 Device_Id, ref UInt32 version);

        // NSK_GetDeviceRamSize 取得各NVRAM的RAM 總容量
        // 成功回傳 內部硬體RAM大小 或 22000
        // error 回傳 Error Code ( NSK_DeviceInit 未執行) 
        [DllImport(NISKNVRAM_DLL, EntryPoint = "NSK_GetDeviceRamSize")]
        public extern static UInt32 NSK_GetDeviceRamSize(ref UInt32 size);

        // NSK_WriteDataToRam 寫入資料到RAM
        // 成功回傳 OK 或 22000
        // error 回傳 Error Code ( NSK_DeviceInit 未執行)
        [DllImport(NISKNVRAM_DLL, EntryPoint = "NSK_WriteDataToRam")]
        public extern static UInt32 NSK_WriteDataToRam(UInt32 Device_Id, UInt32 Offset, UInt32 ByteOfLength, ref byte Data);

        // NSK_ReadDataFromRam 讀取資料
        // 成功回傳 OK 或 22000
        // error 回傳 Error Code ( NSK_DeviceInit 未執行)
        [DllImport(NISKNVRAM_DLL, EntryPoint = "NSK_ReadDataFromRam")]
        public extern static UInt32 NSK_ReadDataFromRam(UInt32 Device_Id, UInt32 Offset, UInt32 ByteOfLenght, ref byte Data);

        // NSK_SaveDeviceDataToFile 儲存資料到檔案
        // 成功回傳 OK 或 22000
        // error 回傳 Error Code ( NSK_DeviceInit 未執行)
        [DllImport(NISKNVRAM_DLL, EntryPoint = "NSK_SaveDeviceDataToFile")]
        public extern static UInt32 NSK_SaveDeviceDataToFile(UInt32 Device_Id, String save_file);

        // NSK_LoadFileToDeviceData 讀取檔案的內容
        // 成功回傳 OK 或 22000
        // error 回傳 Error Code ( NSK_DeviceInit 未執行)
        [DllImport(NISKNVRAM_DLL, EntryPoint = "NSK_LoadFileToDeviceData")]
        public extern static UInt32 NSK_LoadFileToDeviceData(UInt32 Device_Id, String load_file);
    }

    /// <summary>
    /// Explicit offsets pack the four bytes with no padding, giving a 4-byte block that must match
    /// the native layout byte for byte; reordering or widening a field breaks NSK_GetDeviceInfo.
    /// </summary>
    [StructLayout(LayoutKind.Explicit, CharSet = CharSet.Ansi)]
    public struct DEVICE_INFO_T
    {
        [FieldOffset(0)]
        [MarshalAs(UnmanagedType.U1)]
        public byte DeviceID;     // the device identification number.    

        [FieldOffset(1)]
        [MarshalAs(UnmanagedType.U1)]
        public byte DeviceBusNum;      // The bus number connected by the device

        [FieldOffset(2)]
        [MarshalAs(UnmanagedType.U1)]
        public byte DeviceDevNum;     // The device number connected by the device

        [FieldOffset(3)]
        [MarshalAs(UnmanagedType.U1)]
        public byte DeviceFuncNum;    // The function number connected by the device
    }
}
