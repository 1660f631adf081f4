/*
 * Stand-in for the Posiflex PD2300 USB pole display (2 lines of 20, Epson command mode): not the
 * real thing. It runs the Epson commands that LineDisplayEpsonCommands sends and keeps the screen
 * in pd2300.txt (the two lines, then the settings last set) and the raw reports in pd2300.log.
 */
#include <stdio.h>
#include <string.h>
#include "devices.h"

#define COLUMNS 20

enum { OVERWRITE = 1, VERTICAL_SCROLL = 2, HORIZONTAL_SCROLL = 3 };

static struct {
	unsigned char screen[2][COLUMNS];
	int x, y;			/* cursor; x == COLUMNS only in horizontal scroll mode */
	int mode;
	int cursor, blink, brightness, code_page, user_chars;
	unsigned char glyph[256];	/* 1: a glyph is defined for this code */
	unsigned char cmd[8];		/* escape sequence being received */
	int cmd_len;
	int ready;
} pd;

static void init_display(void)
{
	memset(pd.screen, ' ', sizeof pd.screen);
	memset(pd.glyph, 0, sizeof pd.glyph);
	pd.x = pd.y = 0;
	pd.mode = OVERWRITE;
	pd.cursor = 1;
	pd.blink = 0;
	pd.brightness = 4;
	pd.code_page = 0;
	pd.user_chars = 0;
	pd.ready = 1;
}

static void clear_line(int y)
{
	memset(pd.screen[y], ' ', COLUMNS);
}

/* Cursor past the right end of a line (or LF on the lower line). */
static void next_line(void)
{
	if (pd.y == 0)
		pd.y = 1;
	else if (pd.mode == VERTICAL_SCROLL) {
		memcpy(pd.screen[0], pd.screen[1], COLUMNS);
		clear_line(1);
	} else
		pd.y = 0;
}

static void put_char(unsigned char c)
{
	if (pd.x == COLUMNS) {		/* horizontal scroll: the line moves left */
		memmove(pd.screen[pd.y], pd.screen[pd.y] + 1, COLUMNS - 1);
		pd.x = COLUMNS - 1;
	}
	pd.screen[pd.y][pd.x++] = c;
	if (pd.x == COLUMNS && pd.mode != HORIZONTAL_SCROLL) {
		pd.x = 0;
		next_line();
	}
}

static void back_space(void)
{
	if (pd.x > 0)
		pd.x--;
	else if (pd.y == 1) {
		pd.x = COLUMNS - 1;
		pd.y = 0;
	} else if (pd.mode == OVERWRITE) {
		pd.x = COLUMNS - 1;
		pd.y = 1;
	}
}

/* Length of the escape sequence in pd.cmd, 0 while its second byte has not come. */
static int command_length(void)
{
	if (pd.cmd_len < 2)
		return 0;
	if (pd.cmd[0] == 0x1B) {
		switch (pd.cmd[1]) {
		case '&': return 8;			/* ESC & c d0..d4 */
		case 't': case '%': case '?': case '=': case 'R': return 3;
		default: return 2;
		}
	}
	if (pd.cmd[0] == 0x1F) {
		switch (pd.cmd[1]) {
		case '$': case 'T': return 4;		/* US $ x y, US T h m */
		case 'E': case 'X': case 'C': return 3;
		default: return 2;
		}
	}
	return 2;					/* 0x14 n */
}

static void run_command(void)
{
	unsigned char *c = pd.cmd;

	if (c[0] == 0x1B) {
		switch (c[1]) {
		case '@': init_display(); break;
		case 't': pd.code_page = c[2]; break;
		case '%': pd.user_chars = c[2] & 1; break;
		case '&': pd.glyph[c[2]] = 1; break;
		case '?': pd.glyph[c[2]] = 0; break;
		}
	} else if (c[0] == 0x1F) {
		switch (c[1]) {
		case '$':
			if (c[2] >= 1 && c[2] <= COLUMNS && c[3] >= 1 && c[3] <= 2) {
				pd.x = c[2] - 1;
				pd.y = c[3] - 1;
			}
			break;
		case 'E': pd.blink = c[2]; break;
		case 'X': pd.brightness = c[2]; break;
		case 'C': pd.cursor = c[2] != 0; break;
		case 0x01: case 0x02: case 0x03: pd.mode = c[1]; break;
		case 0x0A:				/* cursor up */
			if (pd.y == 1)
				pd.y = 0;
			else if (pd.mode == OVERWRITE)
				pd.y = 1;
			break;
		case 0x0D: pd.x = COLUMNS - 1; break;	/* right end */
		case 'B': pd.x = 0; pd.y = 1; break;	/* bottom */
		}
	}
}

/* One byte outside an escape sequence. */
static void run_byte(unsigned char b)
{
	switch (b) {
	case 0x1B: case 0x1F: case 0x14:
		pd.cmd[0] = b;
		pd.cmd_len = 1;
		break;
	case 0x08: back_space(); break;
	case 0x09:
		if (pd.x < COLUMNS - 1)
			pd.x++;
		else {
			pd.x = 0;
			next_line();
		}
		break;
	case 0x0A: next_line(); break;
	case 0x0B: pd.x = pd.y = 0; break;
	case 0x0C:
		clear_line(0);
		clear_line(1);
		pd.x = pd.y = 0;
		break;
	case 0x0D: pd.x = 0; break;
	case 0x18:
		clear_line(pd.y);
		pd.x = 0;
		break;
	default:
		if (b >= 0x20)
			put_char(b);
	}
}

static void save_screen(void)
{
	char path[4096], tmp[4100];
	FILE *f;
	int y, x, n = 0;

	device_file(path, sizeof path, "pd2300.txt");
	snprintf(tmp, sizeof tmp, "%s.tmp", path);
	f = fopen(tmp, "w");
	if (!f)
		return;
	/* The two lines as shown; a byte outside printable ASCII is shown as '?'. */
	for (y = 0; y < 2; y++) {
		for (x = 0; x < COLUMNS; x++) {
			unsigned char c = pd.screen[y][x];
			fputc(c >= 0x20 && c < 0x7F ? c : '?', f);
		}
		fputc('\n', f);
	}
	fputs("--------------------\n", f);
	fprintf(f, "cursor: %s, row %d, column %d\n", pd.cursor ? "on" : "off", pd.y + 1,
		(pd.x < COLUMNS ? pd.x : COLUMNS - 1) + 1);
	fprintf(f, "blink: %d\n", pd.blink);
	fprintf(f, "brightness: %d\n", pd.brightness);
	fprintf(f, "code page: %d\n", pd.code_page);
	fprintf(f, "user-defined characters: %s\n", pd.user_chars ? "on" : "off");
	fputs("defined glyphs:", f);
	for (x = 0; x < 256; x++)
		if (pd.glyph[x]) {
			fprintf(f, " %02X", x);
			n++;
		}
	fputs(n ? "\n" : " none\n", f);
	fclose(f);
	rename(tmp, path);
}

static void log_bytes(const char *what, const unsigned char *data, int count)
{
	char path[4096];
	FILE *f;
	int i;

	device_file(path, sizeof path, "pd2300.log");
	f = fopen(path, "a");
	if (!f)
		return;
	fputs(what, f);
	for (i = 0; i < count; i++)
		fprintf(f, " %02X", data[i]);
	fputc('\n', f);
	fclose(f);
}

void pd2300_write(const unsigned char *data, int count)
{
	int i;

	if (!pd.ready)
		init_display();
	log_bytes("out:", data, count);
	for (i = 0; i < count; i++) {
		if (pd.cmd_len > 0) {
			pd.cmd[pd.cmd_len++] = data[i];
			if (pd.cmd_len == command_length()) {
				run_command();
				pd.cmd_len = 0;
			}
		} else if (data[i] == 0)
			break;			/* NUL ends the report's data */
		else
			run_byte(data[i]);
	}
	save_screen();
}

/* report = [0, cmd, params...] */
void pd2300_log_feature(const unsigned char *report, int count)
{
	int n = 1;

	switch (report[1]) {
	case 0xD0: case 0xC0: n = 2; break;
	case 0xE0: n = 3 + report[3]; break;
	}
	if (n > count - 1)
		n = count - 1;
	log_bytes("feature:", report + 1, n);
}
