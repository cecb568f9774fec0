/*
 * Stand-in for the Windows kernel32 console functions that UAServer.Stop(false) calls. There is no
 * console API here, so the same work is done with signals: attaching remembers the process,
 * Ctrl+C is SIGINT, and ignoring Ctrl+C in the calling process saves and restores its own handler.
 * Built as libkernel32.dll.so, the first name that .NET probes for "kernel32.dll" on Linux.
 */
#include <errno.h>
#include <signal.h>
#include <stddef.h>
#include <sys/types.h>

static pid_t attached;
static struct sigaction saved;
static int ignoring;

int AttachConsole(unsigned int processId)
{
    if (kill((pid_t)processId, 0) != 0)
        return 0;
    attached = (pid_t)processId;
    return 1;
}

int FreeConsole(void)
{
    attached = 0;
    return 1;
}

int GetLastError(void)
{
    return errno;
}

/* Only the null handler is used: add ignores Ctrl+C in this process, remove restores what was there. */
int SetConsoleCtrlHandler(void *handler, int add)
{
    if (handler != NULL) {
        errno = EINVAL;
        return 0;
    }
    if (add && !ignoring) {
        struct sigaction ignore = { 0 };
        ignore.sa_handler = SIG_IGN;
        if (sigaction(SIGINT, &ignore, &saved) != 0)
            return 0;
        ignoring = 1;
    } else if (!add && ignoring) {
        if (sigaction(SIGINT, &saved, NULL) != 0)
            return 0;
        ignoring = 0;
    }
    return 1;
}

/* Event 0 is CTRL_C_EVENT (SIGINT), 1 is CTRL_BREAK_EVENT (SIGQUIT); group 0 is the attached console. */
int GenerateConsoleCtrlEvent(unsigned int ctrlEvent, unsigned int processGroupId)
{
    if (attached == 0) {
        errno = ESRCH;
        return 0;
    }
    pid_t target = processGroupId == 0 ? attached : -(pid_t)processGroupId;
    return kill(target, ctrlEvent == 0 ? SIGINT : SIGQUIT) == 0;
}
