/*
 * Round-trips a command-line string through a card's RAM and through a file. It opens the device
 * session, prints each card's bus location and four version numbers, then prints the RAM size. It
 * writes the text's UTF-8 bytes at offset 0 of card 0 and reads them back. It then saves card 0 to
 * the named file, loads that file into the last card and reads the same bytes from there. Every
 * call result passes through Check, which stops the program at the first failure, so the session
 * is opened first and closed last.
 */
using System;
using System.Text;

namespace PrileNor
{
    // Usage: PrileNor.Example <text> <file>.nvram.bin
    class Program
    {
        static int Main(string[] args)
        {
            // Exit code 2 marks a wrong argument count, apart from the 1 that Check uses for a
            // failed call.
            if (args.Length != 2)
            {
                Console.WriteLine("Usage: PrileNor.Example <text> <file>.nvram.bin");
                return 2;
            }
            byte[] data = Encoding.UTF8.GetBytes(args[0]);
            // back is as long as data, so each read returns exactly the bytes written: "hi" gives
            // 2 bytes.
            byte[] back = new byte[data.Length];
            UInt32 count = 0, size = 0, firmware = 0, hardware = 0, driver = 0, library = 0;

            Check("NSK_DeviceInit", NiskNVRAM.NSK_DeviceInit());
            Check("NSK_GetDeviceCount", NiskNVRAM.NSK_GetDeviceCount(ref count));
            Console.WriteLine("Cards: {0}", count);
            for (UInt32 id = 0; id < count; id++)
            {
                DEVICE_INFO_T info = new DEVICE_INFO_T();
                Check("NSK_GetDeviceInfo", NiskNVRAM.NSK_GetDeviceInfo(id, ref info));
                Check("NSK_GetFirmwareVersion", NiskNVRAM.NSK_GetFirmwareVersion(id, ref firmware));
                Check("NSK_GetHardwareVersion", NiskNVRAM.NSK_GetHardwareVersion(id, ref hardware));
                Check("NSK_GetDriverVersion", NiskNVRAM.NSK_GetDriverVersion(id, ref driver));
                Check("NSK_GetLibraryVersion", NiskNVRAM.NSK_GetLibraryVersion(id, ref library));
                Console.WriteLine("DeviceID {0}: bus {1}, device {2}, function {3}; firmware 0x{4:X}, hardware 0x{5:X}, driver 0x{6:X}, library 0x{7:X}",
                    info.DeviceID, info.DeviceBusNum, info.DeviceDevNum, info.DeviceFuncNum, firmware, hardware, driver, library);
            }
            Check("NSK_GetDeviceRamSize", NiskNVRAM.NSK_GetDeviceRamSize(ref size));
            Console.WriteLine("RAM size: {0} bytes", size);

            // Passing ref to the first element hands the call the array's storage, and the length
            // argument bounds how far it goes.
            Check("NSK_WriteDataToRam", NiskNVRAM.NSK_WriteDataToRam(0, 0, (UInt32)data.Length, ref data[0]));
            Check("NSK_ReadDataFromRam", NiskNVRAM.NSK_ReadDataFromRam(0, 0, (UInt32)back.Length, ref back[0]));
            Console.WriteLine("Card 0 reads back: {0}", Encoding.UTF8.GetString(back));

            // With two cards last is 1; with one card, card 0 reloads its own saved file.
            UInt32 last = count - 1;
            // Clearing back means the second printout can only show bytes that came from the file
            // load, not from the earlier read.
            Array.Clear(back);
            Check("NSK_SaveDeviceDataToFile", NiskNVRAM.NSK_SaveDeviceDataToFile(0, args[1]));
            Check("NSK_LoadFileToDeviceData", NiskNVRAM.NSK_LoadFileToDeviceData(last, args[1]));
            Check("NSK_ReadDataFromRam", NiskNVRAM.NSK_ReadDataFromRam(last, 0, (UInt32)back.Length, ref back[0]));
            Console.WriteLine("Card {0} reads back: {1}", last, Encoding.UTF8.GetString(back));

            Check("NSK_DeviceClose", NiskNVRAM.NSK_DeviceClose());
            return 0;
        }

        // Prints a call that failed with its result, closes the session and exits non-zero.
        static void Check(string call, UInt32 result)
        {
            // Any value other than RETURN_SUCCESS counts as failure.
            if (result == NiskNVRAM.RETURN_SUCCESS)
                return;
            Console.WriteLine("{0} failed: 0x{1:X8}", call, result);
            // The close result is ignored because the process exits next either way.
            NiskNVRAM.NSK_DeviceClose();
            Environment.Exit(1);
        }
    }
}
