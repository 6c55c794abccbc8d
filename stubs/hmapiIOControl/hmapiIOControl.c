/*
 * Stand-in for the tablet's native driver hmapiIOControl.dll (built as libhmapiIOControl.so).
 * It plays one tablet described by the machine file named in HMAPI_MACHINE_FILE, with only
 * the exports AldeTor calls: EC registers, CMOS bank 2 (256 bytes) and the SMI requests whose
 * answers the firmware leaves in the CMOS window. EB and EE write the changed file back.
 *
 * Machine file, one "key=value" a line ('#' starts a comment), hex bytes separated by spaces:
 *   ec=20 01 00 05        major, minor, sub-major, sub-minor (major/minor: EC 0xFE/0xFF)
 *   trigger=85            window=40
 *   bios=, product=, serial=, sku=, password=   text (empty password: none)
 *   me=03 01 32 34 12     major, minor, hotfix, build low, build high
 *   uuid=16 hex bytes     switches=0/1 digits, one a switch from the window start on
 */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

#define CMOS_SIZE 256
#define TEXT_SIZE 128

static unsigned char cmos[CMOS_SIZE];
static struct {
    unsigned char ec[4], me[5], uuid[16], switches[CMOS_SIZE];
    unsigned trigger, window, nswitches;
    char bios[TEXT_SIZE], product[TEXT_SIZE], serial[TEXT_SIZE], sku[TEXT_SIZE], password[TEXT_SIZE];
} m;

static void read_bytes(const char *value, unsigned char *out, int count)
{
    char *end;
    for (int i = 0; i < count; i++) {
        out[i] = (unsigned char)strtoul(value, &end, 16);
        value = end;
    }
}

static void copy_text(char *dest, const char *value)
{
    snprintf(dest, TEXT_SIZE, "%s", value);
}

static int load_machine(void)
{
    const char *path = getenv("HMAPI_MACHINE_FILE");
    FILE *f = path ? fopen(path, "r") : NULL;
    char line[512];
    if (!f)
        return 1;
    memset(&m, 0, sizeof m);
    while (fgets(line, sizeof line, f)) {
        char *eq = strchr(line, '=');
        line[strcspn(line, "\r\n")] = 0;
        if (line[0] == '#' || !eq)
            continue;
        *eq = 0;
        const char *key = line, *value = eq + 1;
        if (!strcmp(key, "ec")) read_bytes(value, m.ec, 4);
        else if (!strcmp(key, "me")) read_bytes(value, m.me, 5);
        else if (!strcmp(key, "uuid")) read_bytes(value, m.uuid, 16);
        else if (!strcmp(key, "trigger")) m.trigger = strtoul(value, NULL, 16);
        else if (!strcmp(key, "window")) m.window = strtoul(value, NULL, 16);
        else if (!strcmp(key, "bios")) copy_text(m.bios, value);
        else if (!strcmp(key, "product")) copy_text(m.product, value);
        else if (!strcmp(key, "serial")) copy_text(m.serial, value);
        else if (!strcmp(key, "sku")) copy_text(m.sku, value);
        else if (!strcmp(key, "password")) copy_text(m.password, value);
        else if (!strcmp(key, "switches"))
            for (m.nswitches = 0; value[m.nswitches] == '0' || value[m.nswitches] == '1'; m.nswitches++)
                m.switches[m.nswitches] = value[m.nswitches] - '0';
    }
    fclose(f);
    return m.window < CMOS_SIZE && m.window + m.nswitches <= CMOS_SIZE ? 0 : 1;
}

static void write_bytes(FILE *f, const char *key, const unsigned char *bytes, int count)
{
    fprintf(f, "%s=", key);
    for (int i = 0; i < count; i++)
        fprintf(f, i ? " %02X" : "%02X", bytes[i]);
    fputc('\n', f);
}

static void save_machine(void)
{
    FILE *f = fopen(getenv("HMAPI_MACHINE_FILE"), "w");
    if (!f)
        return;
    fprintf(f, "# machine file of the hmapiIOControl stand-in\n");
    write_bytes(f, "ec", m.ec, 4);
    fprintf(f, "trigger=%02X\nwindow=%02X\nbios=%s\n", m.trigger, m.window, m.bios);
    write_bytes(f, "me", m.me, 5);
    fprintf(f, "product=%s\nserial=%s\n", m.product, m.serial);
    write_bytes(f, "uuid", m.uuid, 16);
    fprintf(f, "sku=%s\nswitches=", m.sku);
    for (unsigned i = 0; i < m.nswitches; i++)
        fputc('0' + m.switches[i], f);
    fprintf(f, "\npassword=%s\n", m.password);
    fclose(f);
}

/* The UTF-16LE text in the window up to a 00 00 pair, as UTF-8. */
static void window_text(char *out)
{
    int n = 0;
    for (unsigned i = m.window; i + 1 < CMOS_SIZE && n < TEXT_SIZE - 4; i += 2) {
        unsigned c = cmos[i] | (cmos[i + 1] << 8);
        if (c == 0)
            break;
        if (c < 0x80) {
            out[n++] = (char)c;
        } else if (c < 0x800) {
            out[n++] = (char)(0xC0 | (c >> 6));
            out[n++] = (char)(0x80 | (c & 0x3F));
        } else {
            out[n++] = (char)(0xE0 | (c >> 12));
            out[n++] = (char)(0x80 | ((c >> 6) & 0x3F));
            out[n++] = (char)(0x80 | (c & 0x3F));
        }
    }
    out[n] = 0;
}

static void put_window(const void *data, unsigned length)
{
    if (m.window + length > CMOS_SIZE)
        length = CMOS_SIZE - m.window;
    memcpy(cmos + m.window, data, length);
}

static void put_text(const char *text)
{
    put_window(text, (unsigned)strlen(text) + 1);
}

unsigned IOCtrl_Initialize(void)
{
    return load_machine();
}

void IOCtrl_Uninitialize(void)
{
}

unsigned suio_readEC(unsigned page, unsigned index, unsigned char unused)
{
    (void)page;
    (void)unused;
    return index == 0xFE ? m.ec[0] : index == 0xFF ? m.ec[1] : 0;
}

unsigned suio_ReadCMOSBank2(unsigned index, unsigned char *data)
{
    if (index >= CMOS_SIZE)
        return 1;
    *data = cmos[index];
    return 0;
}

unsigned suio_WriteCMOSBank2(unsigned index, unsigned char data)
{
    if (index >= CMOS_SIZE)
        return 1;
    cmos[index] = data;
    return 0;
}

unsigned suio_readSMI(unsigned project, unsigned command, unsigned trigger, unsigned *reply)
{
    char text[TEXT_SIZE];
    (void)project;
    if (trigger != m.trigger)
        return 1;
    switch (command) {
    case 0xE0: put_text(m.bios); break;
    case 0xE3: put_text(m.product); break;
    case 0xE4: put_text(m.serial); break;
    case 0xE6: put_text(m.sku); break;
    case 0xE1: put_window(m.ec, 4); break;
    case 0xE2: put_window(m.me, 5); break;
    case 0xE5: put_window(m.uuid, 16); break;
    case 0xEA: put_window(m.switches, m.nswitches); break;
    case 0xEB:
        for (unsigned i = 0; i < m.nswitches; i++)
            if (cmos[m.window + i] <= 1)
                m.switches[i] = cmos[m.window + i];
        save_machine();
        break;
    case 0xEC:
        cmos[m.window] = m.password[0] != 0;
        *reply = m.password[0] != 0 ? 0 : 1;
        return 0;
    case 0xED:
        window_text(text);
        *reply = strcmp(text, m.password) == 0 ? 0 : 1;
        return 0;
    case 0xEE:
        window_text(m.password);
        save_machine();
        break;
    default:
        return 1;
    }
    *reply = 0;
    return 0;
}
