/*
 * io_xrayusb.c - a stand-in for the sensor vendor's USB driver
 * IO_XRayUSB_MD_VC80.dll, written from its caller src/Wrappers/e2vWrapper.cs.
 * Built as libIO_XRayUSB_MD_VC80.so, which Mono loads for that DllImport.
 *
 * There is no hardware: the "sensors" are files in the folder named by the
 * environment variable IO_XRAYUSB_DIR (read at every call; unset = no sensors):
 *   <name>.sensor  text "<type> <serial>" (type 600 or 900, decimal serial):
 *                  a connected sensor called <name>; delete it to unplug.
 *   <name>.eeprom  the 64-byte client EEPROM block (XRay_SetSensorInfo).
 *   <name>.raw     an exposure: width*height 16-bit little-endian pixels.
 *                  XRay_WaitForImage waits for it, XRay_GetImageFile reads
 *                  and deletes it.
 *   <name>.error   while it exists XRay_WaitForImage fails (USB transfer).
 *
 * Every function returns non-zero on success and 0 on failure; the failure's
 * XRAY_ERR_* code is then given by XRay_GetLastError().
 */
#define _POSIX_C_SOURCE 200809L
#include <dirent.h>
#include <errno.h>
#include <limits.h>
#include <pthread.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/stat.h>
#include <time.h>
#include <unistd.h>

#define EXPORT __attribute__((visibility("default")))

enum {
    XRAY_ERR_INVALID_HANDLE = -1,
    XRAY_ERR_INVALID_PARAM = -2,
    XRAY_ERR_FILE_ACCESS = -8,
    XRAY_ERR_USB_TRANSFER_FAILED = -9,
    XRAY_ERR_USB_DEVICE_NOT_CONNECTED = -11,
    XRAY_ERR_TIMED_OUT = -13,
    XRAY_ERR_INVALID_MODE = -14
};
enum { XRAY_USB_PLUGGED_DEVICE = 0, XRAY_USB_UNPLUGGED_DEVICE = 1 };
enum { XRAY_FLAGS_SENSOR_IO_900 = 0x1, XRAY_FLAGS_SENSOR_IO_600 = 0x4, XRAY_FLAGS_ALL_SENSORS = 0xFF };
enum { XRAY_USB_NORMAL = 0, XRAY_USB_TEST_IMAGE = 3 };   /* valid arm modes: 0..3 */
enum { EVENT_XRAY_DETECTED = 1 };
typedef enum { eDemoniac900 = 0, eDemoniac750 = 1, eDemoniac600 = 2 } tSensorType;

#define NAME_SIZE 260       /* MAX_PATH, one device-name slot */
#define BINNING_INDEX 2     /* nBiningMode in XRay_PARAM_DEMONIAC_600/900 (17 ints) */

typedef struct {
    char pcDeviceName[NAME_SIZE];
    char pcModelName[32];
    unsigned char LinkSpeedUsb;
    unsigned char cInUse;
    int eSensorType;                    /* tSensorType */
} XRay_DEVICE_INFO;

typedef struct {
    unsigned char pcUserName[16];
    unsigned char pcSpare1[16];
    unsigned char pcSpare2[32];
} XRay_EEPROM_INFO;

typedef struct {
    uint16_t usWidth;
    uint16_t usHeight;
    unsigned char pcChipNumber[3];
    unsigned char pcChipVersion[1];
    unsigned char pcClientCode[2];
    unsigned char pcClientVar[2];
    unsigned char pcSerialNumber[4];    /* big-endian */
    unsigned char pcID[4];
    unsigned char pcLaserUnicID[8];
    XRay_EEPROM_INFO EepromInfo;
} XRay_SENSOR_INFO;

typedef struct {
    char pcDeviceName[NAME_SIZE];
    int nState;
} XRay_CALLBACK;

_Static_assert(sizeof(XRay_DEVICE_INFO) == 300, "XRay_DEVICE_INFO layout");
_Static_assert(sizeof(XRay_EEPROM_INFO) == 64, "XRay_EEPROM_INFO layout");
_Static_assert(sizeof(XRay_SENSOR_INFO) == 92, "XRay_SENSOR_INFO layout");
_Static_assert(sizeof(XRay_CALLBACK) == 264, "XRay_CALLBACK layout");

typedef void (*pfnCallBack)(XRay_CALLBACK *info, int count);
typedef void (*pfnDeviceCallBack)(int eventId, unsigned char *data, unsigned int size);

typedef struct Device {             /* what an XRay_OpenDevice handle points to */
    struct Device *next;
    char name[NAME_SIZE];
    int model;                      /* 600 or 900 */
    uint32_t serial;
    int binning, armed;
    pfnDeviceCallBack cb;
    uint16_t *corr;                 /* correction image, or NULL */
    size_t corr_pixels;
} Device;

typedef char Name[NAME_SIZE];

static pthread_mutex_t g_lock = PTHREAD_MUTEX_INITIALIZER;   /* guards all below */
static Device *g_devices;           /* open handles */
static pfnCallBack g_plug_cb;
static unsigned g_plug_gen;         /* bumped on (un)register; old watchers quit */
static int g_last_error;            /* accessed atomically */

static int fail(int code)
{
    __atomic_store_n(&g_last_error, code, __ATOMIC_SEQ_CST);
    return 0;
}

static long long now_ms(void)
{
    struct timespec ts;
    clock_gettime(CLOCK_MONOTONIC, &ts);
    return ts.tv_sec * 1000LL + ts.tv_nsec / 1000000;
}

static void sleep_ms(int ms)
{
    struct timespec ts = { ms / 1000, (ms % 1000) * 1000000L };
    while (nanosleep(&ts, &ts) != 0 && errno == EINTR) {}
}

static int valid_name(const char *name)
{
    return name && *name && strlen(name) < NAME_SIZE && !strchr(name, '/')
        && strcmp(name, ".") != 0 && strcmp(name, "..") != 0;
}

/* <IO_XRAYUSB_DIR>/<name><ext>; 0 when the variable is unset or too long */
static int make_path(char *out, const char *name, const char *ext)
{
    const char *dir = getenv("IO_XRAYUSB_DIR");
    if (!dir || !*dir)
        return 0;
    int r = snprintf(out, PATH_MAX, "%s/%s%s", dir, name, ext);
    return r > 0 && r < PATH_MAX;
}

static long long file_size(const char *name, const char *ext)
{
    char path[PATH_MAX];
    struct stat st;
    if (!make_path(path, name, ext) || stat(path, &st) != 0 || !S_ISREG(st.st_mode))
        return -1;
    return st.st_size;
}

/* reads <name>.sensor; 1 if it is there and well formed */
static int read_sensor(const char *name, int *model, uint32_t *serial)
{
    char path[PATH_MAX];
    int m;
    unsigned long long s;
    if (!make_path(path, name, ".sensor"))
        return 0;
    FILE *f = fopen(path, "r");
    if (!f)
        return 0;
    int ok = fscanf(f, "%d %llu", &m, &s) == 2 && (m == 600 || m == 900) && s <= 0xFFFFFFFFULL;
    fclose(f);
    if (ok) {
        if (model) *model = m;
        if (serial) *serial = (uint32_t)s;
    }
    return ok;
}

static int cmp_name(const void *a, const void *b) { return strcmp(a, b); }

/* sorted names of the connected sensors whose type matches flags; 0 only on out of memory */
static int list_sensors(Name **out, size_t *count, unsigned flags)
{
    Name *names = NULL;
    size_t n = 0, cap = 0;
    const char *dir = getenv("IO_XRAYUSB_DIR");
    DIR *d = (dir && *dir) ? opendir(dir) : NULL;
    unsigned types = flags & XRAY_FLAGS_ALL_SENSORS;
    struct dirent *e;
    while (d && (e = readdir(d)) != NULL) {
        size_t len = strlen(e->d_name);
        int model;
        if (len <= 7 || len - 7 >= NAME_SIZE || strcmp(e->d_name + len - 7, ".sensor") != 0)
            continue;
        Name name;
        memcpy(name, e->d_name, len - 7);
        name[len - 7] = '\0';
        if (!valid_name(name) || !read_sensor(name, &model, NULL))
            continue;
        if (types && !(types & (model == 600 ? XRAY_FLAGS_SENSOR_IO_600 : XRAY_FLAGS_SENSOR_IO_900)))
            continue;
        if (n == cap) {
            Name *grown = realloc(names, (cap = cap ? cap * 2 : 8) * sizeof(Name));
            if (!grown) {
                free(names);
                closedir(d);
                return 0;
            }
            names = grown;
        }
        memcpy(names[n++], name, NAME_SIZE);
    }
    if (d)
        closedir(d);
    if (n)
        qsort(names, n, sizeof(Name), cmp_name);
    *out = names;
    *count = n;
    return 1;
}

static Device *find(void *h)        /* call with g_lock held */
{
    for (Device *d = g_devices; d; d = d->next)
        if (d == h)
            return d;
    return NULL;
}

/* copies the handle's state; 0 (error set) if the handle is not an open one */
static int snapshot(void *h, Device *out)
{
    pthread_mutex_lock(&g_lock);
    Device *d = find(h);
    if (d)
        *out = *d;
    pthread_mutex_unlock(&g_lock);
    return d ? 1 : fail(XRAY_ERR_INVALID_HANDLE);
}

/* the image size by type, halved when binning */
static void image_size(const Device *d, uint16_t *w, uint16_t *h)
{
    *w = d->model == 600 ? 1050 : 1368;
    *h = d->model == 600 ? 1580 : 1896;
    if (d->binning) {
        *w /= 2;
        *h /= 2;
    }
}

static size_t pixel_count(const Device *d)
{
    uint16_t w, h;
    image_size(d, &w, &h);
    return (size_t)w * h;
}

/* reads a file of exactly n 16-bit little-endian pixels into a new array */
static uint16_t *read_pixels(const char *path, size_t n)
{
    FILE *f = fopen(path, "rb");
    if (!f)
        return NULL;
    uint16_t *px = malloc(n * 2);
    int ok = px && fread(px, 2, n, f) == n && fgetc(f) == EOF;
    fclose(f);
    if (!ok) {
        free(px);
        return NULL;
    }
    for (size_t i = 0; i < n; i++) {
        const unsigned char *b = (const unsigned char *)&px[i];
        px[i] = (uint16_t)(b[0] | b[1] << 8);
    }
    return px;
}

EXPORT int XRay_GetLastError(void)
{
    return __atomic_load_n(&g_last_error, __ATOMIC_SEQ_CST);
}

EXPORT int XRay_SearchDevices(void *buffer, int *count, unsigned int flags)
{
    Name *names;
    size_t n;
    if (!count || *count < 0 || (!buffer && *count > 0))
        return fail(XRAY_ERR_INVALID_PARAM);
    if (!list_sensors(&names, &n, flags))
        return fail(XRAY_ERR_INVALID_PARAM);
    if (n > (size_t)*count)
        n = (size_t)*count;
    for (size_t i = 0; i < n; i++)
        memcpy((char *)buffer + i * NAME_SIZE, names[i], NAME_SIZE);
    free(names);
    *count = (int)n;
    return 1;
}

EXPORT int XRay_GetDeviceInfo(const char *name, XRay_DEVICE_INFO *info)
{
    int model;
    if (!valid_name(name) || !info)
        return fail(XRAY_ERR_INVALID_PARAM);
    if (!read_sensor(name, &model, NULL))
        return fail(XRAY_ERR_USB_DEVICE_NOT_CONNECTED);
    memset(info, 0, sizeof *info);
    strcpy(info->pcDeviceName, name);
    snprintf(info->pcModelName, sizeof info->pcModelName, "Demoniac %d", model);
    info->LinkSpeedUsb = 1;         /* HIGH_SPEED */
    info->eSensorType = model == 600 ? eDemoniac600 : eDemoniac900;
    pthread_mutex_lock(&g_lock);
    for (Device *d = g_devices; d; d = d->next)
        if (strcmp(d->name, name) == 0)
            info->cInUse = 1;
    pthread_mutex_unlock(&g_lock);
    return 1;
}

EXPORT int XRay_OpenDevice(const char *name, void **handle)
{
    int model;
    uint32_t serial;
    if (!valid_name(name) || !handle)
        return fail(XRAY_ERR_INVALID_PARAM);
    if (!read_sensor(name, &model, &serial))
        return fail(XRAY_ERR_USB_DEVICE_NOT_CONNECTED);
    Device *d = calloc(1, sizeof *d);
    if (!d)
        return fail(XRAY_ERR_INVALID_PARAM);
    strcpy(d->name, name);
    d->model = model;
    d->serial = serial;
    pthread_mutex_lock(&g_lock);
    d->next = g_devices;
    g_devices = d;
    pthread_mutex_unlock(&g_lock);
    *handle = d;
    return 1;
}

EXPORT int XRay_CloseDevice(void *h)
{
    pthread_mutex_lock(&g_lock);
    Device **p = &g_devices;
    while (*p && *p != h)
        p = &(*p)->next;
    Device *d = *p;
    if (d)
        *p = d->next;
    pthread_mutex_unlock(&g_lock);
    if (!d)
        return fail(XRAY_ERR_INVALID_HANDLE);
    free(d->corr);
    free(d);
    return 1;
}

EXPORT int XRay_GetSensorInfo(void *h, XRay_SENSOR_INFO *info)
{
    Device d;
    char path[PATH_MAX];
    if (!snapshot(h, &d))
        return 0;
    if (!info)
        return fail(XRAY_ERR_INVALID_PARAM);
    if (!read_sensor(d.name, NULL, NULL))
        return fail(XRAY_ERR_USB_DEVICE_NOT_CONNECTED);
    XRay_SENSOR_INFO s;
    memset(&s, 0, sizeof s);
    image_size(&d, &s.usWidth, &s.usHeight);
    for (int i = 0; i < 4; i++)
        s.pcSerialNumber[i] = (unsigned char)(d.serial >> (24 - 8 * i));
    memcpy(s.pcID, d.model == 600 ? "D600" : "D900", 4);
    FILE *f = make_path(path, d.name, ".eeprom") ? fopen(path, "rb") : NULL;
    if (f) {
        size_t got = fread(&s.EepromInfo, 1, sizeof s.EepromInfo, f);
        (void)got;                  /* a short file leaves the rest zero */
        fclose(f);
    } else if (errno != ENOENT) {
        return fail(XRAY_ERR_FILE_ACCESS);
    }
    *info = s;
    return 1;
}

EXPORT int XRay_SetSensorInfo(void *h, XRay_EEPROM_INFO eeprom)
{
    Device d;
    char path[PATH_MAX];
    if (!snapshot(h, &d))
        return 0;
    if (!read_sensor(d.name, NULL, NULL))
        return fail(XRAY_ERR_USB_DEVICE_NOT_CONNECTED);
    FILE *f = make_path(path, d.name, ".eeprom") ? fopen(path, "wb") : NULL;
    if (!f)
        return fail(XRAY_ERR_FILE_ACCESS);
    int ok = fwrite(&eeprom, sizeof eeprom, 1, f) == 1;
    ok = (fclose(f) == 0) && ok;
    return ok ? 1 : fail(XRAY_ERR_FILE_ACCESS);
}

EXPORT int XRay_SetParameters(void *h, const int *params, int sensorType)
{
    Device d;
    if (!snapshot(h, &d))
        return 0;
    int expected = d.model == 600 ? eDemoniac600 : eDemoniac900;
    if (!params || sensorType != expected || (unsigned)params[BINNING_INDEX] > 1)
        return fail(XRAY_ERR_INVALID_PARAM);
    if (!read_sensor(d.name, NULL, NULL))
        return fail(XRAY_ERR_USB_DEVICE_NOT_CONNECTED);
    pthread_mutex_lock(&g_lock);
    Device *p = find(h);
    if (p)
        p->binning = params[BINNING_INDEX];
    pthread_mutex_unlock(&g_lock);
    return p ? 1 : fail(XRAY_ERR_INVALID_HANDLE);
}

static int set_armed(void *h, int armed)
{
    pthread_mutex_lock(&g_lock);
    Device *p = find(h);
    if (p)
        p->armed = armed;
    pthread_mutex_unlock(&g_lock);
    return p ? 1 : fail(XRAY_ERR_INVALID_HANDLE);
}

EXPORT int XRay_ArmDevice(void *h, int mode)
{
    Device d;
    if (!snapshot(h, &d))
        return 0;
    if (mode < XRAY_USB_NORMAL || mode > XRAY_USB_TEST_IMAGE)
        return fail(XRAY_ERR_INVALID_PARAM);
    if (!read_sensor(d.name, NULL, NULL))
        return fail(XRAY_ERR_USB_DEVICE_NOT_CONNECTED);
    return set_armed(h, 1);
}

EXPORT int XRay_DisarmDevice(void *h)
{
    return set_armed(h, 0);
}

EXPORT int XRay_WaitForImage(void *h, int timeoutMs)
{
    Device d;
    if (!snapshot(h, &d))
        return 0;
    if (!d.armed)
        return fail(XRAY_ERR_INVALID_MODE);
    if (timeoutMs < 0)
        return fail(XRAY_ERR_INVALID_PARAM);
    long long want = (long long)pixel_count(&d) * 2, deadline = now_ms() + timeoutMs;
    for (;;) {
        if (file_size(d.name, ".error") >= 0)
            return fail(XRAY_ERR_USB_TRANSFER_FAILED);
        /* An unplugged sensor just times out: the plug watcher reports it. */
        if (file_size(d.name, ".raw") == want)
            break;
        if (now_ms() >= deadline)
            return fail(XRAY_ERR_TIMED_OUT);
        sleep_ms(10);
    }
    pthread_mutex_lock(&g_lock);
    Device *p = find(h);
    pfnDeviceCallBack cb = p ? p->cb : NULL;
    pthread_mutex_unlock(&g_lock);
    if (!p)
        return fail(XRAY_ERR_INVALID_HANDLE);
    if (cb)
        cb(EVENT_XRAY_DETECTED, NULL, 0);
    return 1;
}

EXPORT int XRay_GetImageFileSize(void *h, int *size)
{
    Device d;
    if (!snapshot(h, &d))
        return 0;
    if (!size)
        return fail(XRAY_ERR_INVALID_PARAM);
    long long want = (long long)pixel_count(&d) * 2;
    if (file_size(d.name, ".raw") != want)
        return fail(XRAY_ERR_FILE_ACCESS);
    *size = (int)want;
    return 1;
}

EXPORT int XRay_GetImageFile(void *h, void *buffer, int bufferSize, void *context, int contextSize)
{
    Device d;
    char path[PATH_MAX];
    (void)context;
    (void)contextSize;              /* no contextual data */
    if (!snapshot(h, &d))
        return 0;
    size_t n = pixel_count(&d);
    if (!buffer || bufferSize < 0 || (size_t)bufferSize < n * 2)
        return fail(XRAY_ERR_INVALID_PARAM);
    uint16_t *px = make_path(path, d.name, ".raw") ? read_pixels(path, n) : NULL;
    if (!px)
        return fail(XRAY_ERR_FILE_ACCESS);
    pthread_mutex_lock(&g_lock);
    Device *p = find(h);
    int ok = p && (!p->corr || p->corr_pixels == n);
    if (ok && p->corr)
        for (size_t i = 0; i < n; i++)
            px[i] = px[i] > p->corr[i] ? (uint16_t)(px[i] - p->corr[i]) : 0;
    pthread_mutex_unlock(&g_lock);
    if (ok)
        memcpy(buffer, px, n * 2);
    free(px);
    if (!ok)                        /* handle closed meanwhile, or correction of another size */
        return fail(p ? XRAY_ERR_FILE_ACCESS : XRAY_ERR_INVALID_HANDLE);
    if (unlink(path) != 0 && errno != ENOENT)
        return fail(XRAY_ERR_FILE_ACCESS);
    return 1;
}

EXPORT int XRay_LoadCorrectionImageFile(void *h, const char *path)
{
    Device d;
    if (!snapshot(h, &d))
        return 0;
    if (!path)
        return fail(XRAY_ERR_INVALID_PARAM);
    size_t n = pixel_count(&d);
    uint16_t *px = read_pixels(path, n);
    if (!px)
        return fail(XRAY_ERR_FILE_ACCESS);
    pthread_mutex_lock(&g_lock);
    Device *p = find(h);
    if (p) {
        uint16_t *old = p->corr;
        p->corr = px;
        p->corr_pixels = n;
        px = old;
    }
    pthread_mutex_unlock(&g_lock);
    free(px);                       /* the previous correction, or the new one if closed */
    return p ? 1 : fail(XRAY_ERR_INVALID_HANDLE);
}

EXPORT int XRay_RegisterDeviceCallback(void *h, pfnDeviceCallBack cb)
{
    if (!cb)
        return fail(XRAY_ERR_INVALID_PARAM);
    pthread_mutex_lock(&g_lock);
    Device *p = find(h);
    if (p)
        p->cb = cb;
    pthread_mutex_unlock(&g_lock);
    return p ? 1 : fail(XRAY_ERR_INVALID_HANDLE);
}

EXPORT int XRay_UnregisterDeviceCallback(void *h, pfnDeviceCallBack cb)
{
    pthread_mutex_lock(&g_lock);
    Device *p = find(h);
    int ok = p && p->cb && p->cb == cb;
    if (ok)
        p->cb = NULL;
    pthread_mutex_unlock(&g_lock);
    return ok ? 1 : fail(p ? XRAY_ERR_INVALID_PARAM : XRAY_ERR_INVALID_HANDLE);
}

/* ---- plug/unplug watcher: one detached thread per registration ---- */

typedef struct {
    pfnCallBack cb;
    unsigned gen;
    Name *seen;
    size_t nseen;
} Watch;

static int watch_current(const Watch *w)
{
    pthread_mutex_lock(&g_lock);
    int current = g_plug_gen == w->gen && g_plug_cb == w->cb;
    pthread_mutex_unlock(&g_lock);
    return current;
}

/* The callback runs without the lock: it may wait on the thread that is unregistering. */
static void notify(const Watch *w, const char *name, int state)
{
    XRay_CALLBACK info;
    if (!watch_current(w))
        return;
    memset(&info, 0, sizeof info);
    memcpy(info.pcDeviceName, name, NAME_SIZE);
    info.nState = state;
    w->cb(&info, 1);
}

static void *watch_thread(void *arg)
{
    Watch *w = arg;
    for (;;) {
        sleep_ms(200);
        if (!watch_current(w))
            break;
        Name *now;
        size_t n, i = 0, j = 0;
        if (!list_sensors(&now, &n, XRAY_FLAGS_ALL_SENSORS))
            continue;
        while (i < w->nseen || j < n) {
            int c = i == w->nseen ? 1 : j == n ? -1 : strcmp(w->seen[i], now[j]);
            if (c < 0)
                notify(w, w->seen[i++], XRAY_USB_UNPLUGGED_DEVICE);
            else if (c > 0)
                notify(w, now[j++], XRAY_USB_PLUGGED_DEVICE);
            else
                i++, j++;
        }
        free(w->seen);
        w->seen = now;
        w->nseen = n;
    }
    free(w->seen);
    free(w);
    return NULL;
}

EXPORT int XRay_RegisterCallBackPlugDevice(pfnCallBack cb)
{
    pthread_t t;
    pthread_attr_t attr;
    if (!cb)
        return fail(XRAY_ERR_INVALID_PARAM);
    Watch *w = calloc(1, sizeof *w);
    if (!w || !list_sensors(&w->seen, &w->nseen, XRAY_FLAGS_ALL_SENSORS)) {
        free(w);
        return fail(XRAY_ERR_INVALID_PARAM);
    }
    w->cb = cb;
    pthread_mutex_lock(&g_lock);
    w->gen = ++g_plug_gen;          /* also retires any earlier watcher */
    g_plug_cb = cb;
    pthread_mutex_unlock(&g_lock);
    pthread_attr_init(&attr);
    pthread_attr_setdetachstate(&attr, PTHREAD_CREATE_DETACHED);
    int err = pthread_create(&t, &attr, watch_thread, w);
    pthread_attr_destroy(&attr);
    if (err) {
        pthread_mutex_lock(&g_lock);
        if (g_plug_gen == w->gen)
            g_plug_cb = NULL;
        pthread_mutex_unlock(&g_lock);
        free(w->seen);
        free(w);
        return fail(XRAY_ERR_USB_TRANSFER_FAILED);
    }
    return 1;
}

EXPORT int XRay_UnregisterCallBack(pfnCallBack cb)
{
    pthread_mutex_lock(&g_lock);
    int ok = g_plug_cb && g_plug_cb == cb;
    if (ok) {
        g_plug_cb = NULL;
        g_plug_gen++;               /* the watcher sees this and exits; never joined */
    }
    pthread_mutex_unlock(&g_lock);
    return ok ? 1 : fail(XRAY_ERR_INVALID_PARAM);
}
