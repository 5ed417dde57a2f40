/*
 * xUnit tests of the NiskNVRAM calls against attached cards. xUnit builds a new instance per test,
 * so the constructor opens the session before each test and Dispose closes it afterwards. The
 * tests cover opening the session only once, the guard on calls made while it is closed, device id
 * bounds, nonzero version numbers, RAM bounds at the end of RAM, and copying data from one card to
 * another through a file. Ok asserts RETURN_SUCCESS, so a failing call shows its actual code.
 */
using System;
using System.IO;
using Xunit;

namespace PrileNor
{
    // The session is process-wide, so every test runs in this one class, inside a session it opens.
    public class NiskNVRAMTests : IDisposable
    {
        public NiskNVRAMTests()
        {
            Ok(NiskNVRAM.NSK_DeviceInit());
        }

        public void Dispose()
        {
            NiskNVRAM.NSK_DeviceClose();
        }

        static void Ok(UInt32 result)
        {
            // The cast keeps both sides UInt32, so Assert.Equal compares values of the same type.
            Assert.Equal((UInt32)NiskNVRAM.RETURN_SUCCESS, result);
        }

        [Fact]
        public void SessionOpensOnceAndGuardsCallsWhenClosed()
        {
            UInt32 count = 0;
            // A second Init while the session is open reports ERROR_INITIAL_MORE_THAN_ONETIME
            // instead of succeeding.
            Assert.Equal(NiskNVRAM.ERROR_INITIAL_MORE_THAN_ONETIME, NiskNVRAM.NSK_DeviceInit());
            Ok(NiskNVRAM.NSK_DeviceClose());
            Assert.Equal(NiskNVRAM.ERROR_NO_INITIAL, NiskNVRAM.NSK_GetDeviceCount(ref count));
            // Reopens the session so that Dispose closes a live one, just as in the other tests.
            Ok(NiskNVRAM.NSK_DeviceInit());
        }

        [Fact]
        public void ListsEachCardAndRejectsAnIdPastTheLast()
        {
            UInt32 count = 0;
            DEVICE_INFO_T info = new DEVICE_INFO_T();
            Ok(NiskNVRAM.NSK_GetDeviceCount(ref count));
            // At least one card must be present, and no more than MAX_NVRAM_DEVICE_NUMBER.
            Assert.InRange(count, 1u, (UInt32)NiskNVRAM.MAX_NVRAM_DEVICE_NUMBER);
            for (UInt32 id = 0; id < count; id++)
            {
                Ok(NiskNVRAM.NSK_GetDeviceInfo(id, ref info));
                // Ids run from 0 to count - 1, and each one reports itself.
                Assert.Equal(id, info.DeviceID);
            }
            // count is the first id past the last card, so it must be rejected.
            Assert.Equal(NiskNVRAM.ERROR_NO_THIS_DEVICE, NiskNVRAM.NSK_GetDeviceInfo(count, ref info));
        }

        [Fact]
        public void ReadsTheFourVersions()
        {
            UInt32 firmware = 0, hardware = 0, driver = 0, library = 0;
            Ok(NiskNVRAM.NSK_GetFirmwareVersion(0, ref firmware));
            Ok(NiskNVRAM.NSK_GetHardwareVersion(0, ref hardware));
            Ok(NiskNVRAM.NSK_GetDriverVersion(0, ref driver));
            Ok(NiskNVRAM.NSK_GetLibraryVersion(0, ref library));
            // Zero is taken to mean a version was not filled in.
            Assert.All(new[] { firmware, hardware, driver, library }, version => Assert.NotEqual(0u, version));
        }

        [Fact]
        public void WritesAndReadsRamAtAnOffsetWithinItsSize()
        {
            UInt32 size = 0;
            byte[] data = { 1, 2, 3, 4 };
            byte[] back = new byte[data.Length];
            Ok(NiskNVRAM.NSK_GetDeviceRamSize(ref size));
            // Places the four bytes at the very end of RAM: with a size of 1024 the offset is
            // 1020, covering bytes 1020 to 1023.
            UInt32 offset = size - (UInt32)data.Length;
            Ok(NiskNVRAM.NSK_WriteDataToRam(0, offset, (UInt32)data.Length, ref data[0]));
            Ok(NiskNVRAM.NSK_ReadDataFromRam(0, offset, (UInt32)back.Length, ref back[0]));
            Assert.Equal(data, back);
            // One step further, 1021 + 4 = 1025 runs past 1024, so both the write and the read are
            // refused.
            Assert.Equal(NiskNVRAM.ERROR_WRITE_OFFSET_SIZE, NiskNVRAM.NSK_WriteDataToRam(0, offset + 1, (UInt32)data.Length, ref data[0]));
            Assert.Equal(NiskNVRAM.ERROR_READ_OFFSET_SIZE, NiskNVRAM.NSK_ReadDataFromRam(0, offset + 1, (UInt32)back.Length, ref back[0]));
        }

        [Fact]
        public void SavesACardToAFileAndLoadsItIntoAnother()
        {
            // A private temp folder, deleted with its contents in finally even when an assert
            // fails.
            string folder = Directory.CreateTempSubdirectory().FullName;
            string file = Path.Combine(folder, "card.nvram.bin");
            // A Guid gives 16 bytes that differ on each run, so data left on card 1 from earlier
            // cannot pass the test.
            byte[] data = Guid.NewGuid().ToByteArray();
            byte[] back = new byte[data.Length];
            try
            {
                Ok(NiskNVRAM.NSK_WriteDataToRam(0, 0, (UInt32)data.Length, ref data[0]));
                Ok(NiskNVRAM.NSK_SaveDeviceDataToFile(0, file));
                // Needs a second card with id 1.
                Ok(NiskNVRAM.NSK_LoadFileToDeviceData(1, file));
                Ok(NiskNVRAM.NSK_ReadDataFromRam(1, 0, (UInt32)back.Length, ref back[0]));
                Assert.Equal(data, back);
                // "card.bin" lacks the ".nvram.bin" ending that the saved file uses, and is
                // refused with ERROR_INPUT_FILENAME_EXTENSION.
                Assert.Equal(NiskNVRAM.ERROR_INPUT_FILENAME_EXTENSION, NiskNVRAM.NSK_SaveDeviceDataToFile(0, Path.Combine(folder, "card.bin")));
                // This file is never created, so loading it fails at open.
                Assert.Equal(NiskNVRAM.ERROR_FILE_OPEN, NiskNVRAM.NSK_LoadFileToDeviceData(1, Path.Combine(folder, "missing.nvram.bin")));
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }
    }
}
