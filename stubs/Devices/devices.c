/*
 * Stand-in for the Posiflex HID devices and the native libraries that reach them: kernel32
 * (CreateFile, ReadFile, WriteFile, ...), hid.dll, PosifleSP1200SignatureGetIndexString.dll and
 * KB6600KLHook.dll. Not the real thing: Mono's dllmap sends those imports here, and this plays
 * the devices by the path given to CreateFile:
 *   \\?\hid#vid_0d3a&pid_0201#...  CR4200 cash drawer (drawer id 1)
 *   \\?\hid#vid_0d3a&pid_0200#...  PD2300 pole display (pd2300.c)
 *   \\?\hid#vid_0d3a&pid_0100#6&3c4d5e6f&0&0000#...  USB keylock (none at another path)
 *   \\?\hid#vid_0d3a&pid_0105#...  SP1200 signature pad
 *   LPT1                           parallel port
 * Environment: POSDEVICES_DIR (folder of pd2300.txt, pd2300.log, sp1200.log, lpt1.out, lpt1.in (what LPT1
 * sends back); default: the folder of this library), POSDEVICES_DRAWER_CLOSE_MS (default 3000),
 * POSDEVICES_KEYLOCK_POS (default 1), POSDEVICES_SP1200_PEN ("x,y;x,y;..."; 0,0 = pen lifted).
 * Mono reads errno as the Win32 last error: errors are set in errno.
 */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <errno.h>
#include <libgen.h>
#include <pthread.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>
#include <time.h>
#include <unistd.h>
#include "devices.h"

#define ERROR_INVALID_FUNCTION 1
#define ERROR_FILE_NOT_FOUND 2
#define ERROR_INVALID_HANDLE 6
#define ERROR_INVALID_PARAMETER 87
#define ERROR_IO_INCOMPLETE 996
#define ERROR_IO_PENDING 997
#define ERROR_TIMEOUT 1460
#define FILE_FLAG_OVERLAPPED 0x40000000u
#define IOCTL_GPD_PORT_STATUS_UCHAR 0x9C40244Cu	/* CTL_CODE(40000, 0x913, 0, 0) */
#define HIDP_STATUS_SUCCESS 0x00110000
#define HIDP_STATUS_INVALID_PREPARSED_DATA ((int)0xC0110001)

enum { FREE, DRAWER, DISPLAY, KEYLOCK, PAD, LPT };

/* Report lengths of each device (HIDP_CAPS), report id byte included. */
static const struct { int kind, input, output, feature; } caps[] = {
	{ DRAWER, 120, 120, 0 },
	{ DISPLAY, 8, 32, 32 },
	{ KEYLOCK, 8, 8, 32 },
	{ PAD, 8, 8, 43 },		/* feature: 3 + 40 bytes, one 320-dot bitmap row */
};

struct hidp_caps {
	unsigned short usage, usage_page;
	unsigned short input, output, feature;
	unsigned short reserved[17];
	unsigned short counts[10];
};

struct overlapped {
	uintptr_t internal, internal_high;
	uint32_t offset, offset_high;
	void *event;
};

struct comm_timeouts {
	uint32_t read_interval, read_multiplier, read_constant, write_multiplier, write_constant;
};

struct handle {
	int kind;
	int overlapped;
	unsigned char input[128];	/* drawer: the reply waiting for ReadFile */
	int input_len;
	unsigned char feature[64];	/* the reply waiting for HidD_GetFeature */
	int done, done_len;		/* overlapped read completed */
	void *wait_buffer;		/* overlapped read waiting for data */
	int wait_len;
	void *wait_event;
	struct comm_timeouts timeouts;
	long in_pos;			/* LPT: bytes of lpt1.in read */
};

/* Statistics: a string or a counter; an index with neither is unknown (reply L = 0). */
struct statistic {
	const char *text;
	int counter;
	uint32_t count;
};
#define COUNTER(n) { NULL, 1, n }

#define STATS 15
static struct statistic drawer_stats[STATS] = {
	[1] = { "1.12" }, [2] = { "CashDrawer" }, [3] = { "Posiflex" }, [4] = { "CR4200" },
	[5] = { "CR4200000001" }, [6] = { "20230315" }, [7] = { "1.0" }, [8] = { "1.02" },
	[9] = { "USB" }, [10] = { "20240102" }, [11] = COUNTER(120), [12] = COUNTER(0),
	[13] = COUNTER(0), [14] = COUNTER(0),	/* DrawerGoodOpenCount, DrawerFailedOpenCount */
};
static struct statistic display_stats[STATS] = {
	[1] = { "1.12" }, [2] = { "LineDisplay" }, [3] = { "Posiflex" }, [4] = { "PD2300" },
	[5] = { "PD2300000001" }, [6] = { "20230410" }, [7] = { "1.0" }, [8] = { "2.05" },
	[9] = { "USB" }, [10] = { "20240102" }, [11] = COUNTER(240), [12] = COUNTER(0),
	[13] = COUNTER(5),			/* OnlineTransitionCount */
};
static struct statistic keylock_stats[STATS] = {
	[1] = { "1.12" }, [2] = { "Keylock" }, [3] = { "Posiflex" }, [4] = { "KB6600" },
	[5] = { "KB6600000001" }, [6] = { "20230601" }, [7] = { "1.0" }, [8] = { "1.01" },
	[9] = { "USB" }, [10] = { "20240102" }, [11] = COUNTER(60), [12] = COUNTER(0),
	[13] = COUNTER(0),			/* LockPositionChangeCount */
};
static struct statistic pad_stats[STATS] = {
	[1] = { "1.12" }, [2] = { "SignatureCapture" }, [3] = { "Posiflex" }, [4] = { "SP1200" },
	[5] = { "SP1200000001" }, [6] = { "20230520" }, [7] = { "1.0" }, [8] = { "1.10" },
	[9] = { "USB" }, [10] = { "20240102" }, [11] = COUNTER(80), [12] = COUNTER(0),
	[13] = COUNTER(0), [14] = COUNTER(0),	/* GoodSignatureReadCount, FailedSignatureReadCount */
};

#define HANDLES 64
#define DRAWER_ID 1
#define PEN_POINTS 256

static pthread_mutex_t lock = PTHREAD_MUTEX_INITIALIZER;
static struct handle handles[HANDLES];
static __thread uint32_t last_error;

static int drawer_open;
static long long drawer_opened_at;

static int pad_touch;
static int pen_x[PEN_POINTS], pen_y[PEN_POINTS];
static int pen_count, pen_next;

static int fail(uint32_t error)
{
	last_error = error;
	errno = error;
	return 0;
}

static struct handle *get(intptr_t h)
{
	if (h < 1 || h > HANDLES || handles[h - 1].kind == FREE)
		return NULL;
	return &handles[h - 1];
}

static long long now_ms(void)
{
	struct timespec t;

	clock_gettime(CLOCK_MONOTONIC, &t);
	return t.tv_sec * 1000LL + t.tv_nsec / 1000000;
}

static int env_int(const char *name, int value)
{
	const char *s = getenv(name);

	return s && *s ? atoi(s) : value;
}

void device_file(char *path, size_t size, const char *name)
{
	const char *dir = getenv("POSDEVICES_DIR");
	char self[4096];
	Dl_info info;

	if (!dir || !*dir) {
		dladdr((void *)device_file, &info);
		snprintf(self, sizeof self, "%s", info.dli_fname);
		dir = dirname(self);
	}
	snprintf(path, size, "%s/%s", dir, name);
}

/*
 * Sets a .NET wait handle (ManualResetEvent/AutoResetEvent.Handle) through the Mono runtime that
 * loaded this library: System.Threading.NativeEventCalls.SetEvent_internal(IntPtr). Returns 0
 * when not running under Mono.
 */
static int set_event(void *event)
{
	static void *(*runtime_invoke)(void *, void *, void **, void **);
	static void *method;
	void *(*get_corlib)(void);
	void *(*class_from_name)(void *, const char *, const char *);
	void *(*method_from_name)(void *, const char *, int);
	void *args[1] = { &event };

	if (!method) {
		get_corlib = (void *(*)(void))dlsym(RTLD_DEFAULT, "mono_get_corlib");
		class_from_name = (void *(*)(void *, const char *, const char *))dlsym(RTLD_DEFAULT, "mono_class_from_name");
		method_from_name = (void *(*)(void *, const char *, int))dlsym(RTLD_DEFAULT, "mono_class_get_method_from_name");
		runtime_invoke = (void *(*)(void *, void *, void **, void **))dlsym(RTLD_DEFAULT, "mono_runtime_invoke");
		if (!get_corlib || !class_from_name || !method_from_name || !runtime_invoke)
			return 0;
		method = method_from_name(class_from_name(get_corlib(), "System.Threading", "NativeEventCalls"),
					  "SetEvent_internal", 1);
		if (!method)
			return 0;
	}
	runtime_invoke(method, NULL, args, NULL);
	return 1;
}

/* ---- statistics: [0, L, payload] ---- */

static void stat_reply(struct statistic *stats, int index, unsigned char *reply)
{
	uint32_t v;

	reply[1] = 0;
	if (index < 1 || index >= STATS)
		return;
	if (stats[index].text) {
		reply[1] = strlen(stats[index].text);
		memcpy(reply + 2, stats[index].text, reply[1]);
	} else if (stats[index].counter) {
		v = stats[index].count;
		reply[1] = 4;
		reply[2] = v;
		reply[3] = v >> 8;
		reply[4] = v >> 16;
		reply[5] = v >> 24;
	}
}

static void stat_set(struct statistic *stats, int index, const unsigned char *le)
{
	if (index >= 1 && index < STATS && stats[index].counter)
		stats[index].count = le[0] | le[1] << 8 | le[2] << 16 | (uint32_t)le[3] << 24;
}

static void stat_reset(struct statistic *stats, int index)
{
	if (index >= 1 && index < STATS && stats[index].counter)
		stats[index].count = 0;
}

/* ---- CR4200 cash drawer: output reports [id, cmd, ...], replies as input reports ---- */

static int drawer_closed(void)
{
	if (drawer_open && now_ms() - drawer_opened_at >= env_int("POSDEVICES_DRAWER_CLOSE_MS", 3000))
		drawer_open = 0;
	return !drawer_open;
}

static void drawer_write(struct handle *h, const unsigned char *r)
{
	memset(h->input, 0, sizeof h->input);
	h->input[0] = DRAWER_ID;
	if (r[1] == DRAWER_ID) {			/* [id, id]: open the drawer */
		if (drawer_closed()) {
			drawer_open = 1;
			drawer_opened_at = now_ms();
			drawer_stats[13].count++;
		}
	} else if (r[1] == DRAWER_ID + 1) {		/* [id, id+1]: status, bit0 = closed */
		h->input[1] = drawer_closed();
		h->input_len = caps[0].input;
	} else if (r[1] == 0xD0) {			/* [id, D0, idx]: read statistic */
		stat_reply(drawer_stats, r[2], h->input);
		h->input_len = caps[0].input;
	} else if (r[1] == 0xE0)			/* [id, E0, idx, len, LE32]: update */
		stat_set(drawer_stats, r[2], r + 4);
	else if (r[1] == 0xC0)				/* [id, C0, idx]: reset */
		stat_reset(drawer_stats, r[2]);
}

/* ---- SP1200 pen points: input report [0, pen down, x lo, x hi, y lo, y hi, 0, 0] ---- */

static void load_pen_points(void)
{
	const char *s = getenv("POSDEVICES_SP1200_PEN");
	int x, y, n;

	pen_count = pen_next = 0;
	while (s && pen_count < PEN_POINTS && sscanf(s, " %d , %d%n", &x, &y, &n) == 2) {
		pen_x[pen_count] = x;
		pen_y[pen_count++] = y;
		s = strchr(s + n, ';');
		if (s)
			s++;
	}
}

static int next_pen_report(unsigned char *r)
{
	int x, y;

	if (!pad_touch || pen_next >= pen_count)
		return 0;
	x = pen_x[pen_next];
	y = pen_y[pen_next++];
	memset(r, 0, caps[3].input);
	r[1] = x || y;
	r[2] = x;
	r[3] = x >> 8;
	r[4] = y;
	r[5] = y >> 8;
	return caps[3].input;
}

/* A read waiting on the pad gets the next pen point, and its event is set. */
static void complete_pad_reads(void)
{
	unsigned char r[8];
	int i;

	for (i = 0; i < HANDLES; i++) {
		struct handle *h = &handles[i];
		if (h->kind != PAD || !h->wait_buffer || !next_pen_report(r))
			continue;
		memcpy(h->wait_buffer, r, h->wait_len < 8 ? h->wait_len : 8);
		h->done = 1;
		h->done_len = h->wait_len < 8 ? h->wait_len : 8;
		h->wait_buffer = NULL;
		if (h->wait_event)
			set_event(h->wait_event);
	}
}

/* SP1200: each feature request [0, cmd, params...] as a line "cmd params..." in sp1200.log. */
static void pad_log_feature(const unsigned char *r, int length)
{
	char path[4096];
	FILE *f;
	int i;

	device_file(path, sizeof path, "sp1200.log");
	f = fopen(path, "a");
	if (!f)
		return;
	for (i = 1; i < length; i++)
		fprintf(f, i > 1 ? " %02X" : "%02X", r[i]);
	fputc('\n', f);
	fclose(f);
}

/* LPT1: what the printer sends back, the bytes of lpt1.in that this handle has not read yet. */
static int lpt_read(struct handle *h, unsigned char *buffer, uint32_t count)
{
	char path[4096];
	FILE *f;
	int n = 0;

	device_file(path, sizeof path, "lpt1.in");
	f = fopen(path, "rb");
	if (f) {
		if (fseek(f, h->in_pos, SEEK_SET) == 0)
			n = fread(buffer, 1, count, f);
		fclose(f);
	}
	h->in_pos += n;
	return n;
}

/* ---- kernel32 ---- */

intptr_t CreateFile(const char *name, uint32_t access, uint32_t share, void *security,
		    uint32_t disposition, uint32_t flags, void *template_file)
{
	static const struct { const char *prefix; int kind; } paths[] = {
		{ "\\\\?\\hid#vid_0d3a&pid_0201#", DRAWER },
		{ "\\\\?\\hid#vid_0d3a&pid_0200#", DISPLAY },
		{ "\\\\?\\hid#vid_0d3a&pid_0100#6&3c4d5e6f&0&0000#", KEYLOCK },
		{ "\\\\?\\hid#vid_0d3a&pid_0105#", PAD },
	};
	int kind = FREE, i;

	for (i = 0; i < 4; i++)
		if (name && strncasecmp(name, paths[i].prefix, strlen(paths[i].prefix)) == 0)
			kind = paths[i].kind;
	if (name && strcasecmp(name, "LPT1") == 0)
		kind = LPT;
	if (kind == FREE) {
		fail(ERROR_FILE_NOT_FOUND);
		return -1;
	}

	pthread_mutex_lock(&lock);
	for (i = 0; i < HANDLES && handles[i].kind != FREE; i++)
		;
	if (i == HANDLES) {
		pthread_mutex_unlock(&lock);
		fail(ERROR_FILE_NOT_FOUND);
		return -1;
	}
	memset(&handles[i], 0, sizeof handles[i]);
	handles[i].kind = kind;
	handles[i].overlapped = (flags & FILE_FLAG_OVERLAPPED) != 0;
	if (kind == PAD)
		load_pen_points();
	pthread_mutex_unlock(&lock);
	return i + 1;
}

int CloseHandle(intptr_t handle)
{
	struct handle *h;

	pthread_mutex_lock(&lock);
	h = get(handle);
	if (h)
		h->kind = FREE;
	pthread_mutex_unlock(&lock);
	return h ? 1 : fail(ERROR_INVALID_HANDLE);
}

int WriteFile(intptr_t handle, const unsigned char *buffer, uint32_t count, uint32_t *written, void *overlapped)
{
	char path[4096];
	struct handle *h;
	FILE *f;
	int n, ok = 1;

	if (written)
		*written = 0;
	pthread_mutex_lock(&lock);
	h = get(handle);
	if (!h)
		ok = fail(ERROR_INVALID_HANDLE);
	else if (h->kind == LPT) {
		device_file(path, sizeof path, "lpt1.out");
		f = fopen(path, "ab");
		if (f) {
			fwrite(buffer, 1, count, f);
			fclose(f);
		}
	} else if (count < 2)
		ok = fail(ERROR_INVALID_PARAMETER);
	else if (h->kind == DISPLAY) {			/* [0, n, n data bytes, padding] */
		n = buffer[1] < count - 2 ? buffer[1] : count - 2;
		pd2300_write(buffer + 2, n);
	} else if (h->kind == DRAWER) {
		if (buffer[0] != DRAWER_ID)
			ok = fail(ERROR_INVALID_PARAMETER);
		else
			drawer_write(h, buffer);
	}
	if (ok && written)
		*written = count;
	pthread_mutex_unlock(&lock);
	if (!ok)
		errno = last_error;
	return ok;
}

int ReadFile(intptr_t handle, unsigned char *buffer, uint32_t count, uint32_t *read, struct overlapped *ov)
{
	unsigned char report[128];
	struct comm_timeouts t;
	struct handle *h;
	int n = 0;

	if (read)
		*read = 0;
	pthread_mutex_lock(&lock);
	h = get(handle);
	if (!h) {
		pthread_mutex_unlock(&lock);
		return fail(ERROR_INVALID_HANDLE);
	}
	if (h->kind == LPT) {		/* the next bytes of lpt1.in, else wait out the read timeout, 0 bytes */
		n = lpt_read(h, buffer, count);
		t = h->timeouts;
		pthread_mutex_unlock(&lock);
		if (n)
			*read = n;
		else
			usleep((t.read_constant + t.read_multiplier * count) * 1000);
		return 1;
	}
	if (h->kind == DRAWER && h->input_len) {
		n = h->input_len;
		memcpy(report, h->input, n);
		h->input_len = 0;
	} else if (h->kind == PAD)
		n = next_pen_report(report);
	if (n > (int)count)
		n = count;

	if (n && !h->overlapped) {
		memcpy(buffer, report, n);
		*read = n;
		pthread_mutex_unlock(&lock);
		return 1;
	}
	if (!h->overlapped) {
		pthread_mutex_unlock(&lock);
		return fail(ERROR_TIMEOUT);
	}
	if (n) {
		/* Data is there: the read completes at once, its event is set, and the caller
		 * fetches the count with GetOverlappedResult. */
		memcpy(buffer, report, n);
		if (ov && ov->event && set_event(ov->event)) {
			h->done = 1;
			h->done_len = n;
		} else {
			*read = n;
			pthread_mutex_unlock(&lock);
			return 1;
		}
	} else {
		h->wait_buffer = buffer;
		h->wait_len = count;
		h->wait_event = ov ? ov->event : NULL;
	}
	pthread_mutex_unlock(&lock);
	return fail(ERROR_IO_PENDING);
}

int GetOverlappedResult(intptr_t handle, struct overlapped *ov, uint32_t *transferred, int wait)
{
	struct handle *h;
	int ok = 0;

	*transferred = 0;
	pthread_mutex_lock(&lock);
	h = get(handle);
	if (h && h->done) {
		*transferred = h->done_len;
		h->done = 0;
		ok = 1;
	}
	pthread_mutex_unlock(&lock);
	return ok ? 1 : fail(h ? ERROR_IO_INCOMPLETE : ERROR_INVALID_HANDLE);
}

int CancelIo(intptr_t handle)
{
	struct handle *h;

	pthread_mutex_lock(&lock);
	h = get(handle);
	if (h)
		h->wait_buffer = NULL;
	pthread_mutex_unlock(&lock);
	return h ? 1 : fail(ERROR_INVALID_HANDLE);
}

void SetLastError(uint32_t error)
{
	fail(error);
}

uint32_t GetLastError(void)
{
	return last_error;
}

int GetCommTimeouts(intptr_t handle, struct comm_timeouts *t)
{
	struct handle *h;

	pthread_mutex_lock(&lock);
	h = get(handle);
	if (h)
		*t = h->timeouts;
	pthread_mutex_unlock(&lock);
	return h ? 1 : fail(ERROR_INVALID_HANDLE);
}

int SetCommTimeouts(intptr_t handle, const struct comm_timeouts *t)
{
	struct handle *h;

	pthread_mutex_lock(&lock);
	h = get(handle);
	if (h)
		h->timeouts = *t;
	pthread_mutex_unlock(&lock);
	return h ? 1 : fail(ERROR_INVALID_HANDLE);
}

/* LPT1 status: 0x18 = online (select) and no error, paper present, not busy. */
int DeviceIoControl(intptr_t handle, uint32_t code, void *in, int in_size, unsigned char *out,
		    int out_size, int *returned, void *overlapped)
{
	struct handle *h;

	*returned = 0;
	pthread_mutex_lock(&lock);
	h = get(handle);
	pthread_mutex_unlock(&lock);
	if (!h)
		return fail(ERROR_INVALID_HANDLE);
	if (h->kind != LPT || code != IOCTL_GPD_PORT_STATUS_UCHAR || out_size < 1)
		return fail(ERROR_INVALID_FUNCTION);
	out[0] = 0x18;
	*returned = 1;
	return 1;
}

/* ---- hid.dll ---- */

int HidD_GetPreparsedData(intptr_t handle, void **data)
{
	struct handle *h;
	int i;

	pthread_mutex_lock(&lock);
	h = get(handle);
	pthread_mutex_unlock(&lock);
	for (i = 0; h && i < 4; i++)
		if (caps[i].kind == h->kind) {
			*data = (void *)&caps[i];
			return 1;
		}
	return fail(ERROR_INVALID_HANDLE);
}

int HidD_FreePreparsedData(void *data)
{
	return 1;
}

int HidP_GetCaps(void *data, struct hidp_caps *c)
{
	int i;

	for (i = 0; i < 4; i++)
		if (data == (void *)&caps[i]) {
			memset(c, 0, sizeof *c);
			c->usage_page = 0xFF00;
			c->usage = 1;
			c->input = caps[i].input;
			c->output = caps[i].output;
			c->feature = caps[i].feature;
			return HIDP_STATUS_SUCCESS;
		}
	return HIDP_STATUS_INVALID_PREPARSED_DATA;
}

/* Feature request [0, cmd, params...]; the reply [0, L, payload] is read by HidD_GetFeature. */
int HidD_SetFeature(intptr_t handle, unsigned char *r, int length)
{
	struct statistic *stats = NULL;
	struct handle *h;
	int ok = 1;

	pthread_mutex_lock(&lock);
	h = get(handle);
	if (!h || h->kind == LPT)
		ok = fail(ERROR_INVALID_HANDLE);
	else if (h->kind == DRAWER || length < 3)	/* the drawer has no feature reports */
		ok = fail(ERROR_INVALID_FUNCTION);
	if (!ok) {
		pthread_mutex_unlock(&lock);
		errno = last_error;
		return 0;
	}
	if (h->kind == DISPLAY) {
		stats = display_stats;
		pd2300_log_feature(r, length);
	} else if (h->kind == KEYLOCK)
		stats = keylock_stats;
	else if (h->kind == PAD) {
		stats = pad_stats;
		pad_log_feature(r, length);
	}

	memset(h->feature, 0, sizeof h->feature);
	switch (r[1]) {
	case 0xD0:
		if (stats)
			stat_reply(stats, r[2], h->feature);
		break;
	case 0xE0:
		if (stats && length >= 8)
			stat_set(stats, r[2], r + 4);
		break;
	case 0xC0:
		if (stats)
			stat_reset(stats, r[2]);
		break;
	case 0xBE:					/* command emulation mode: '4' = Epson */
		if (h->kind == DISPLAY) {
			h->feature[1] = 1;
			h->feature[2] = '4';
		}
		break;
	case 0xB2:					/* keylock position */
		if (h->kind == KEYLOCK) {
			h->feature[1] = 1;
			h->feature[2] = env_int("POSDEVICES_KEYLOCK_POS", 1);
		}
		break;
	case 0xC6:					/* SP1200 touch on/off */
		if (h->kind == PAD) {
			pad_touch = r[2];
			complete_pad_reads();
		}
		break;
	case 0xF1:					/* SP1200 good / failed signature */
		if (h->kind == PAD)
			pad_stats[13].count++;
		break;
	case 0xF2:
		if (h->kind == PAD)
			pad_stats[14].count++;
		break;
	}
	pthread_mutex_unlock(&lock);
	return 1;
}

int HidD_GetFeature(intptr_t handle, unsigned char *r, int length)
{
	struct handle *h;

	pthread_mutex_lock(&lock);
	h = get(handle);
	if (h && h->kind != LPT && h->kind != DRAWER && length > 0) {
		memset(r, 0, length);
		memcpy(r, h->feature, length < (int)sizeof h->feature ? length : (int)sizeof h->feature);
	}
	pthread_mutex_unlock(&lock);
	if (!h || h->kind == LPT)
		return fail(ERROR_INVALID_HANDLE);
	if (h->kind == DRAWER)
		return fail(ERROR_INVALID_FUNCTION);
	return 1;
}

/* ---- PosifleSP1200SignatureGetIndexString.dll: 1 = done ---- */

int ToggleBackLight(intptr_t handle) { return 1; }
int ToggleBuzzer(intptr_t handle) { return 1; }
int CalibrationMode(intptr_t handle) { return 1; }
int ClearArea(intptr_t handle) { return 1; }
int SleepMode(intptr_t handle) { return 1; }
int ResetDevice(intptr_t handle) { return 1; }

/* ---- KB6600KLHook.dll ---- */

/*
 * The hook sets the service's wait handle when the keylock position (POSDEVICES_KEYLOCK_POS) changes:
 * a thread of the hook looks every 100 ms, and joins the Mono runtime only to set the handle.
 */
static volatile int hook_installed;
static pthread_t hook_thread;

static void *hook_watch(void *event)
{
	void *(*attach)(void *) = (void *(*)(void *))dlsym(RTLD_DEFAULT, "mono_thread_attach");
	void *(*root_domain)(void) = (void *(*)(void))dlsym(RTLD_DEFAULT, "mono_get_root_domain");
	void (*detach)(void *) = (void (*)(void *))dlsym(RTLD_DEFAULT, "mono_thread_detach");
	int last = env_int("POSDEVICES_KEYLOCK_POS", 1), position;
	void *thread;

	while (hook_installed) {
		usleep(100000);
		position = env_int("POSDEVICES_KEYLOCK_POS", 1);
		if (position == last || !attach || !root_domain || !detach)
			continue;
		last = position;
		thread = attach(root_domain());
		set_event(event);
		detach(thread);
	}
	return NULL;
}

int InstallKB6600KeyLockHook(void *event)
{
	if (hook_installed)
		return 0;
	hook_installed = 1;
	if (pthread_create(&hook_thread, NULL, hook_watch, event) == 0)
		return 1;
	hook_installed = 0;
	return 0;
}

int UninstallKB6600KeyLockHook(void)
{
	if (!hook_installed)
		return 0;
	hook_installed = 0;
	pthread_join(hook_thread, NULL);
	return 1;
}

void KeyLockEventProcessed(void)
{
}

uint32_t GetLastKeyLockPosition(void)
{
	return env_int("POSDEVICES_KEYLOCK_POS", 1);
}
