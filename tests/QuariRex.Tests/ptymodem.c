/* Test aid for SerialTests (preloaded into the test host on Linux; not part of the program).
   socat's pseudo-terminals have no modem-control lines: since Linux 5.13 TIOCMGET/TIOCMSET/TIOCMBIS/TIOCMBIC
   fail there with ENOTTY, and Mono 6.8's SerialPort.Open fails on that (it always sets DTR/RTS).
   Here those calls succeed on such a device and every line reads as off, as on a cable with data wires only. */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <errno.h>
#include <stdarg.h>
#include <sys/ioctl.h>

int ioctl(int fd, unsigned long request, ...)
{
    static int (*real)(int, unsigned long, void *);
    va_list ap;
    va_start(ap, request);
    void *arg = va_arg(ap, void *);
    va_end(ap);
    if (!real)
        real = (int (*)(int, unsigned long, void *))dlsym(RTLD_NEXT, "ioctl");
    int r = real(fd, request, arg);
    if (r == -1 && errno == ENOTTY
        && (request == TIOCMGET || request == TIOCMSET || request == TIOCMBIS || request == TIOCMBIC))
    {
        if (request == TIOCMGET)
            *(int *)arg = 0;
        return 0;
    }
    return r;
}
