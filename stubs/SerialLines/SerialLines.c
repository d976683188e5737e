/* Stand-in for the modem-control lines (DTR, RTS, CTS...) of a serial port, which the pseudo-terminals
 * that stand in for the devices' cables (socat pairs) don't have. Mono's SerialPort sets DTR and RTS
 * when it opens a port and gives up when the terminal refuses; preloaded into a program
 * (LD_PRELOAD=.../libSerialLines.so), this lets those modem-line requests succeed on a pseudo-terminal
 * with all lines low. Every other ioctl, and every real serial port, is left as it is. */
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
    int result = real(fd, request, arg);
    if (result == -1 && errno == ENOTTY &&
        (request == TIOCMGET || request == TIOCMSET || request == TIOCMBIS || request == TIOCMBIC))
    {
        if (request == TIOCMGET)
            *(int *)arg = 0;
        return 0;
    }
    return result;
}
