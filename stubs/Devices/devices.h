/*
 * Stand-in for the Posiflex HID devices and the native libraries that reach them (kernel32,
 * hid.dll, PosifleSP1200SignatureGetIndexString.dll, KB6600KLHook.dll): not the real thing.
 * Shared between devices.c (the Win32 calls and the small devices) and pd2300.c (the display).
 */
#ifndef POSDEVICES_H
#define POSDEVICES_H

#include <stddef.h>

/* Not exported: the library exports only the Win32 and vendor entry points. */
#define INTERNAL __attribute__((visibility("hidden")))

/* Full path of a file in the devices folder: POSDEVICES_DIR, else the folder of this library. */
INTERNAL void device_file(char *path, size_t size, const char *name);

/* PD2300 pole display: the data bytes of one output report, a feature request to log. */
INTERNAL void pd2300_write(const unsigned char *data, int count);
INTERNAL void pd2300_log_feature(const unsigned char *report, int count);

#endif
