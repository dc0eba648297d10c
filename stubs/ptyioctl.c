/*
 * Stand-in for a serial port's modem lines, for running EZEUSCtrl against the E-ZEUS
 * controller stand-in (ezeus_standin.py) on a pseudo-terminal.
 *
 * Mono's SerialPort reads and sets the modem lines (DTR, RTS) with TIOCMGET, TIOCMSET,
 * TIOCMBIS and TIOCMBIC; a pseudo-terminal has no modem lines, so those calls fail with
 * ENOTTY and Open fails. Loaded with LD_PRELOAD, this library makes only those failing
 * calls succeed (TIOCMGET reports no lines set) and passes every other call on unchanged.
 *
 *     gcc -shared -fPIC -o stubs/ptyioctl.so stubs/ptyioctl.c -ldl
 */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <errno.h>
#include <stdarg.h>
#include <sys/ioctl.h>

int ioctl(int fd, unsigned long request, ...)
{
	static int (*real_ioctl)(int, unsigned long, ...) = 0;
	va_list ap;
	void *arg;
	int ret;

	va_start(ap, request);
	arg = va_arg(ap, void *);
	va_end(ap);
	if (!real_ioctl)
		real_ioctl = (int (*)(int, unsigned long, ...))dlsym(RTLD_NEXT, "ioctl");
	ret = real_ioctl(fd, request, arg);
	if (ret == -1 && errno == ENOTTY
		&& (request == TIOCMGET || request == TIOCMSET || request == TIOCMBIS || request == TIOCMBIC))
	{
		if (request == TIOCMGET)
			*(int *)arg = 0;
		return 0;
	}
	return ret;
}
