/*
 * Stands in for the few Windows API calls the library makes (kernel32 events, user32 waits,
 * messages and system menu calls, hid.dll's HID class GUID), so it runs under Mono on Linux.
 *
 * Events are small heap objects; an event handle is a pointer to one. All events share one mutex
 * and one condition variable, broadcast on every SetEvent, so a wait on several events at once
 * works. ieusb_iodll.c calls SetEvent directly to complete a read. Messages, menus and window
 * handles do not exist here: those calls do nothing.
 */
#include <errno.h>
#include <pthread.h>
#include <stdint.h>
#include <stdlib.h>
#include <time.h>

#define EXPORT __attribute__((visibility("default")))
#define EVENT_MAGIC 0x45564e54u /* "EVNT" */
#define INFINITE 0xFFFFFFFFu
#define WAIT_TIMEOUT 258
#define WAIT_FAILED (-1)
#define MAX_WAIT_OBJECTS 64

typedef struct {
    uint32_t magic;
    int manual;     /* 1: stays signalled until ResetEvent; 0: a wait consumes the signal */
    int signalled;
} event_t;

static pthread_mutex_t ev_lock = PTHREAD_MUTEX_INITIALIZER;
static pthread_cond_t ev_cond;
static pthread_once_t ev_once = PTHREAD_ONCE_INIT;

static void ev_init(void)
{
    pthread_condattr_t a;
    pthread_condattr_init(&a);
    pthread_condattr_setclock(&a, CLOCK_MONOTONIC);
    pthread_cond_init(&ev_cond, &a);
    pthread_condattr_destroy(&a);
}

static event_t *as_event(void *h)
{
    event_t *e = h;
    return (e && e->magic == EVENT_MAGIC) ? e : NULL;
}

/* kernel32 ---------------------------------------------------------------------------------- */

/* Names and security attributes are ignored: every event is a new, private one. */
EXPORT void *CreateEvent(void *attrs, int manualReset, int initialState, const char *name)
{
    (void)attrs; (void)name;
    pthread_once(&ev_once, ev_init);
    event_t *e = calloc(1, sizeof *e);
    if (!e) return NULL;
    e->magic = EVENT_MAGIC;
    e->manual = manualReset != 0;
    e->signalled = initialState != 0;
    errno = 0;
    return e;
}

EXPORT int SetEvent(void *h)
{
    pthread_once(&ev_once, ev_init);
    event_t *e = as_event(h);
    if (!e) return 0;
    pthread_mutex_lock(&ev_lock);
    e->signalled = 1;
    pthread_cond_broadcast(&ev_cond);
    pthread_mutex_unlock(&ev_lock);
    errno = 0;
    return 1;
}

EXPORT int ResetEvent(void *h)
{
    event_t *e = as_event(h);
    if (!e) return 0;
    pthread_mutex_lock(&ev_lock);
    e->signalled = 0;
    pthread_mutex_unlock(&ev_lock);
    errno = 0;
    return 1;
}

/* user32 ------------------------------------------------------------------------------------ */

/* Index of the satisfied wait (consuming auto-reset signals), or -1 while not yet satisfied. */
static int try_wait(uint32_t n, event_t **ev, int waitAll)
{
    uint32_t i;
    if (waitAll) {
        for (i = 0; i < n; i++)
            if (!ev[i]->signalled) return -1;
        for (i = 0; i < n; i++)
            if (!ev[i]->manual) ev[i]->signalled = 0;
        return n ? 0 : -1;
    }
    for (i = 0; i < n; i++)
        if (ev[i]->signalled) {
            if (!ev[i]->manual) ev[i]->signalled = 0;
            return (int)i;
        }
    return -1;
}

/*
 * Waits until one event (all of them with waitAll) is signalled and returns the index of the
 * first signalled one, or 258 (WAIT_TIMEOUT) after ms milliseconds; 0xFFFFFFFF waits forever.
 * There is no message queue, so wakeMask is ignored. errno is cleared on return, because Mono
 * takes the last Win32 error from it and the caller checks it afterwards.
 */
EXPORT int MsgWaitForMultipleObjects(uint32_t n, void **handles, int waitAll, uint32_t ms,
                                     uint32_t wakeMask)
{
    event_t *ev[MAX_WAIT_OBJECTS];
    struct timespec until;
    uint32_t i;
    int r = -1, timed_out = 0;
    (void)wakeMask;

    pthread_once(&ev_once, ev_init);
    if (n > MAX_WAIT_OBJECTS || (n && !handles)) return WAIT_FAILED;
    for (i = 0; i < n; i++)
        if (!(ev[i] = as_event(handles[i]))) return WAIT_FAILED;

    if (ms != INFINITE) {
        clock_gettime(CLOCK_MONOTONIC, &until);
        until.tv_sec += ms / 1000;
        until.tv_nsec += (long)(ms % 1000) * 1000000L;
        if (until.tv_nsec >= 1000000000L) { until.tv_sec++; until.tv_nsec -= 1000000000L; }
    }
    pthread_mutex_lock(&ev_lock);
    while ((r = try_wait(n, ev, waitAll)) < 0 && !timed_out) {
        if (ms == INFINITE)
            pthread_cond_wait(&ev_cond, &ev_lock);
        else
            timed_out = pthread_cond_timedwait(&ev_cond, &ev_lock, &until) == ETIMEDOUT;
    }
    pthread_mutex_unlock(&ev_lock);
    errno = 0;
    return r < 0 ? WAIT_TIMEOUT : r;
}

EXPORT void *SendMessage(void *hwnd, int msg, void *wParam, void *lParam)
{
    (void)hwnd; (void)msg; (void)wParam; (void)lParam;
    return NULL;
}

EXPORT void *GetSystemMenu(void *hwnd, int revert)
{
    (void)hwnd; (void)revert;
    return NULL;
}

EXPORT int GetMenuItemCount(void *hmenu)
{
    (void)hmenu;
    return 0;
}

EXPORT uint32_t GetMenuItemID(void *hmenu, uint32_t pos)
{
    (void)hmenu; (void)pos;
    return 0;
}

EXPORT int EnableMenuItem(void *hmenu, uint32_t id, uint32_t flags)
{
    (void)hmenu; (void)id; (void)flags;
    return 0;
}

/* hid.dll ----------------------------------------------------------------------------------- */

typedef struct { uint32_t d1; uint16_t d2, d3; uint8_t d4[8]; } guid_t;

/* The HID device interface class GUID, 4D1E55B2-F16F-11CF-88CB-001111000030. */
EXPORT void HidD_GetHidGuid(guid_t *g)
{
    static const guid_t hid = { 0x4D1E55B2u, 0xF16F, 0x11CF,
                                { 0x88, 0xCB, 0x00, 0x11, 0x11, 0x00, 0x00, 0x30 } };
    if (g) *g = hid;
}
