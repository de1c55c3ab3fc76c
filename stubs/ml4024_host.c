/*
 * Stand-in for the board's USB library, "ML4024 Host.dll": a plain C replacement of the SFP
 * host board (a device that can't be had here), built as a shared library under that name so
 * that SFPWrapper's DllImport finds it on Linux. Only the entry points that the program calls
 * are here, with SFPWrapper's signatures (MPResult is an int, CloseUSBPort's bool a 4-byte int).
 *
 * Boards: ML4024_HOST_BOARDS of them (1 when unset, at most MAX_BOARDS). Each has an open flag,
 * a device ID, ports A to D (MOD ABS is port D bit 3, clear while the module is in), a power
 * setting, and one SFP module whose two-wire memory answers at slave 0xA0 (256 bytes) and 0xA2
 * (lower 128 bytes, upper 128 bytes paged by A2h byte 127). The memory starts blank and keeps
 * what is written for the life of the process. A call on a board that isn't there or isn't
 * open fails.
 */
#include <stdint.h>
#include <stdlib.h>
#include <string.h>

#define MAX_BOARDS 8
#define FAIL 0
#define SUCCESS 1

static const double power_vcc[3] = { 3.15, 3.3, 3.45 };
/* The firmware revision and the 18 characters of its date that Ping gives. */
static const uint8_t fw_rev = 1;
static const char fw_date[] = __DATE__ ", " __TIME__;

struct board {
    int open;
    uint8_t device_id;
    uint8_t ports[4];
    uint8_t power;
    uint8_t pointer[2];          /* register pointer of A0h and A2h */
    uint8_t a0[256];
    uint8_t a2_lower[128];
    uint8_t a2_upper[256][128];  /* indexed by the page, A2h byte 127 */
};

static struct board boards[MAX_BOARDS] = { [0 ... MAX_BOARDS - 1] = { .power = 1 } };

uint32_t GetDeviceCount(void)
{
    const char *count = getenv("ML4024_HOST_BOARDS");
    long n = count ? strtol(count, NULL, 10) : 1;
    return n < 0 ? 0 : n > MAX_BOARDS ? MAX_BOARDS : (uint32_t)n;
}

static struct board *board_at(uint16_t instance)
{
    return instance < GetDeviceCount() ? &boards[instance] : NULL;
}

static struct board *open_board(uint16_t instance)
{
    struct board *b = board_at(instance);
    return b && b->open ? b : NULL;
}

int OpenUSBPort(uint16_t instance)
{
    struct board *b = board_at(instance);
    if (!b)
        return FAIL;
    b->open = 1;
    return SUCCESS;
}

int32_t CloseUSBPort(uint16_t instance)
{
    struct board *b = open_board(instance);
    if (!b)
        return 0;
    b->open = 0;
    return 1;
}

int Ping(uint16_t instance, uint8_t *in_buff)
{
    struct board *b = open_board(instance);
    if (!b)
        return FAIL;
    in_buff[0] = b->device_id;
    in_buff[1] = fw_rev;
    memcpy(in_buff + 2, fw_date, 18);
    return SUCCESS;
}

int SetDeviceID(uint16_t instance, uint8_t device_id)
{
    struct board *b = open_board(instance);
    if (!b)
        return FAIL;
    b->device_id = device_id;
    return SUCCESS;
}

int SetPort(uint16_t instance, uint8_t port, uint8_t value)
{
    struct board *b = open_board(instance);
    if (!b || port > 3)
        return FAIL;
    b->ports[port] = value;
    return SUCCESS;
}

int GetPort(uint16_t instance, uint8_t port, uint8_t *value)
{
    struct board *b = open_board(instance);
    if (!b || port > 3)
        return FAIL;
    *value = b->ports[port];
    return SUCCESS;
}

/* The module's byte at a register of slave 0xA0 or 0xA2; NULL for any other slave. */
static uint8_t *module_byte(struct board *b, uint8_t slave, uint8_t reg)
{
    if (slave == 0xA0)
        return &b->a0[reg];
    if (slave != 0xA2)
        return NULL;
    return reg < 128 ? &b->a2_lower[reg] : &b->a2_upper[b->a2_lower[127]][reg - 128];
}

int I2C_Write(uint16_t instance, uint8_t slave, const uint8_t *buff, uint8_t length,
              uint8_t start, uint8_t stop)
{
    struct board *b = open_board(instance);
    if (!b || length < 1 || !module_byte(b, slave, 0))
        return FAIL;
    uint8_t *pointer = &b->pointer[slave == 0xA2];
    *pointer = buff[0];
    for (int i = 1; i < length; i++)
        *module_byte(b, slave, (*pointer)++) = buff[i];
    return SUCCESS;
}

int I2C_Read(uint16_t instance, uint8_t slave, uint8_t length, uint8_t *in_buff,
             uint8_t start, uint8_t stop)
{
    struct board *b = open_board(instance);
    if (!b || !module_byte(b, slave, 0))
        return FAIL;
    uint8_t *pointer = &b->pointer[slave == 0xA2];
    for (int i = 0; i < length; i++)
        in_buff[i] = *module_byte(b, slave, (*pointer)++);
    return SUCCESS;
}

int SetPower(uint16_t instance, uint8_t rate)
{
    struct board *b = open_board(instance);
    if (!b || rate > 2)
        return FAIL;
    b->power = rate;
    return SUCCESS;
}

/* The host's readings: the module's supply current at the set Vcc, and the board temperature. */
int GetCurrent_sens(uint16_t instance, uint16_t address, double *data)
{
    struct board *b = open_board(instance);
    if (!b)
        return FAIL;
    *data = (b->ports[3] & 0x08) ? 0.0 : power_vcc[b->power] / 11.0;
    return SUCCESS;
}

int Get_VCC(uint16_t instance, double *data)
{
    struct board *b = open_board(instance);
    if (!b)
        return FAIL;
    *data = power_vcc[b->power];
    return SUCCESS;
}

int Get_temperature(uint16_t instance, double *data)
{
    struct board *b = open_board(instance);
    if (!b)
        return FAIL;
    *data = 25.0;
    return SUCCESS;
}
