/*
 * Stand-in for the vendor's NiskNVRAM.dll and its NVRAM cards, so that src/NiskNVRAM.cs can run
 * where neither can be had. It simulates two cards in memory; their RAM keeps its content for the
 * life of the process. A real machine uses the vendor's DLL instead.
 * Built by NiskNVRAM.targets as NiskNVRAM.dll.so.
 */
#include <stdint.h>
#include <stdio.h>
#include <string.h>

#define RETURN_SUCCESS 0u
#define ERROR_READ_OFFSET_SIZE 0xfffffff0u
#define ERROR_WRITE_OFFSET_SIZE 0xfffffff1u
#define ERROR_NO_INITIAL 0xfffffff2u
#define ERROR_INITIAL_MORE_THAN_ONETIME 0xfffffff4u
#define ERROR_NO_THIS_DEVICE 0xfffffff6u
#define ERROR_FILE_OPEN 0xfffffff7u
#define ERROR_INPUT_FILENAME_EXTENSION 0xfffffff8u

#define DEVICE_COUNT 2u
#define RAM_SIZE 0x10000u
#define FILE_EXTENSION ".nvram.bin"

typedef struct
{
    uint8_t DeviceID;
    uint8_t DeviceBusNum;
    uint8_t DeviceDevNum;
    uint8_t DeviceFuncNum;
} DEVICE_INFO_T;

static const uint8_t bus_numbers[DEVICE_COUNT] = { 3, 4 };
static uint8_t ram[DEVICE_COUNT][RAM_SIZE];
static int initialised;

/* The check every call that takes a Device_Id starts with. */
static uint32_t check_device(uint32_t device_id)
{
    if (!initialised)
        return ERROR_NO_INITIAL;
    return device_id < DEVICE_COUNT ? RETURN_SUCCESS : ERROR_NO_THIS_DEVICE;
}

/* The checks and the fopen that saving and loading share. */
static uint32_t open_file(uint32_t device_id, const char *name, const char *mode, FILE **file)
{
    uint32_t result = check_device(device_id);
    if (result != RETURN_SUCCESS)
        return result;
    size_t length = strlen(name), extension = strlen(FILE_EXTENSION);
    if (length < extension || strcmp(name + length - extension, FILE_EXTENSION) != 0)
        return ERROR_INPUT_FILENAME_EXTENSION;
    *file = fopen(name, mode);
    return *file == NULL ? ERROR_FILE_OPEN : RETURN_SUCCESS;
}

static uint32_t get_version(uint32_t device_id, uint32_t *version, uint32_t value)
{
    uint32_t result = check_device(device_id);
    if (result == RETURN_SUCCESS)
        *version = value;
    return result;
}

uint32_t NSK_DeviceInit(void)
{
    if (initialised)
        return ERROR_INITIAL_MORE_THAN_ONETIME;
    initialised = 1;
    return RETURN_SUCCESS;
}

uint32_t NSK_DeviceClose(void)
{
    if (!initialised)
        return ERROR_NO_INITIAL;
    initialised = 0;
    return RETURN_SUCCESS;
}

uint32_t NSK_GetDeviceInfo(uint32_t device_id, DEVICE_INFO_T *info)
{
    uint32_t result = check_device(device_id);
    if (result != RETURN_SUCCESS)
        return result;
    info->DeviceID = (uint8_t)device_id;
    info->DeviceBusNum = bus_numbers[device_id];
    info->DeviceDevNum = 0;
    info->DeviceFuncNum = 0;
    return RETURN_SUCCESS;
}

uint32_t NSK_GetDeviceCount(uint32_t *count)
{
    if (!initialised)
        return ERROR_NO_INITIAL;
    *count = DEVICE_COUNT;
    return RETURN_SUCCESS;
}

uint32_t NSK_GetFirmwareVersion(uint32_t device_id, uint32_t *version)
{
    return get_version(device_id, version, 0x0110);
}

uint32_t NSK_GetHardwareVersion(uint32_t device_id, uint32_t *version)
{
    return get_version(device_id, version, 0x0100);
}

uint32_t NSK_GetDriverVersion(uint32_t device_id, uint32_t *version)
{
    return get_version(device_id, version, 0x0120);
}

uint32_t NSK_GetLibraryVersion(uint32_t device_id, uint32_t *version)
{
    return get_version(device_id, version, 0x0130);
}

uint32_t NSK_GetDeviceRamSize(uint32_t *size)
{
    if (!initialised)
        return ERROR_NO_INITIAL;
    *size = RAM_SIZE;
    return RETURN_SUCCESS;
}

uint32_t NSK_WriteDataToRam(uint32_t device_id, uint32_t offset, uint32_t length, uint8_t *data)
{
    uint32_t result = check_device(device_id);
    if (result != RETURN_SUCCESS)
        return result;
    if ((uint64_t)offset + length > RAM_SIZE)
        return ERROR_WRITE_OFFSET_SIZE;
    memcpy(ram[device_id] + offset, data, length);
    return RETURN_SUCCESS;
}

uint32_t NSK_ReadDataFromRam(uint32_t device_id, uint32_t offset, uint32_t length, uint8_t *data)
{
    uint32_t result = check_device(device_id);
    if (result != RETURN_SUCCESS)
        return result;
    if ((uint64_t)offset + length > RAM_SIZE)
        return ERROR_READ_OFFSET_SIZE;
    memcpy(data, ram[device_id] + offset, length);
    return RETURN_SUCCESS;
}

uint32_t NSK_SaveDeviceDataToFile(uint32_t device_id, const char *save_file)
{
    FILE *file;
    uint32_t result = open_file(device_id, save_file, "wb", &file);
    if (result != RETURN_SUCCESS)
        return result;
    fwrite(ram[device_id], 1, RAM_SIZE, file);
    fclose(file);
    return RETURN_SUCCESS;
}

uint32_t NSK_LoadFileToDeviceData(uint32_t device_id, const char *load_file)
{
    FILE *file;
    uint32_t result = open_file(device_id, load_file, "rb", &file);
    if (result != RETURN_SUCCESS)
        return result;
    fread(ram[device_id], 1, RAM_SIZE, file);
    fclose(file);
    return RETURN_SUCCESS;
}
