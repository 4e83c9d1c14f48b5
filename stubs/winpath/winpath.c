/*
 * winpath.c - stand-in for Windows' file system path semantics.
 *
 * The launcher is a Windows program (Unity C# scripts) run here under mono on Linux. Its code
 * builds paths with backslashes (".\\config.xml", (root + path).Replace("/", "\\")), mixes '\\'
 * and '/' in one path, and lower-cases paths before File.Exists, relying on Windows' file system,
 * which takes both separators and ignores case. Mono 6.8 on Linux does neither (and ignores
 * MONO_IOMAP for most of System.IO), so this small library, preloaded with LD_PRELOAD into mono
 * and, through the environment, into the programs it starts (svn, /bin/sh), gives the C library's
 * path functions Windows' path semantics:
 *
 *  - '\\' in any path argument is '/'.
 *  - "<anything>/\\x" (what Mono's Path.GetFullPath / Path.Combine make of the rooted "\\x": the
 *    current directory + "/\\x") is the rooted "/x".
 *  - A path that is not found as written is matched component by component without regard to
 *    ASCII case: each component that does not exist as written is looked up in its directory with
 *    a case-insensitive comparison. A missing last component (a file or directory being created)
 *    is kept as written; the existing parents are matched case-insensitively. A small cache of
 *    directory contents (see find_ci) keeps this cheap when many files are created in one place.
 *  - mkdir of a path that held a backslash creates the missing parents (Mono and svn split paths
 *    only on '/', so to them ".\\a\\b\\c" is one name and they create no parent).
 *  - When the program started through execve (or posix_spawn) is svn (or svn.exe), its arguments
 *    that hold a backslash and are not URLs (no "://") nor values of options such as -m,
 *    --username or --password are translated the same way, as svn splits its path arguments
 *    itself. The same is done in place, before main, in an svn process started by a program that
 *    is not preloaded (a shell with LD_PRELOAD exported). Inside svn, whose names come from those
 *    arguments and from the repository in their exact case, only paths holding a backslash are
 *    translated.
 *
 * Paths below /proc, /sys and /dev get the backslash translation only, never case matching.
 * The library prints nothing. It is not part of the launcher: it replaces what Windows gives it.
 *
 * Only 64-bit Linux with glibc (x86_64, aarch64) is meant: the resolver uses raw system calls.
 * Build: build.sh (gcc -shared -fPIC -O2 ... -ldl). Use:
 *   LD_PRELOAD=/path/to/libwinpath.so mono Launcher.exe
 */
#define _GNU_SOURCE
#undef _FORTIFY_SOURCE
#include <dlfcn.h>
#include <errno.h>
#include <fcntl.h>
#include <limits.h>
#include <spawn.h>
#include <stdarg.h>
#include <stddef.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <dirent.h>
#include <unistd.h>
#include <utime.h>
#include <sys/mman.h>
#include <sys/stat.h>
#include <sys/statfs.h>
#include <sys/statvfs.h>
#include <sys/syscall.h>
#include <sys/time.h>
#include <sys/types.h>

#ifndef PATH_MAX
#define PATH_MAX 4096
#endif

#define WP_EXPORT __attribute__((visibility("default")))

/* ------------------------------------------------------------------------------------------------
 * Real functions, looked up lazily with dlsym(RTLD_NEXT).
 * ---------------------------------------------------------------------------------------------- */

static void *wp_next(void **slot, const char *name)
{
    void *p = __atomic_load_n(slot, __ATOMIC_ACQUIRE);
    if (!p) {
        p = dlsym(RTLD_NEXT, name);
        __atomic_store_n(slot, p, __ATOMIC_RELEASE);
    }
    return p;
}

/* Declares the pointer real_NAME of type RET (*)(ARGS) and a getter. */
#define REAL(ret, name, args)                                                   \
    typedef ret (*name##_fn) args;                                              \
    static void *real_##name##_slot;                                            \
    static inline name##_fn real_##name(void)                                   \
    {                                                                           \
        return (name##_fn)wp_next(&real_##name##_slot, #name);                  \
    }

/* Calls the real function, or fails with ENOSYS when the C library has no such symbol. */
#define CALL_REAL(name, failval, ...)                                           \
    do {                                                                        \
        name##_fn f_ = real_##name();                                           \
        if (!f_) { errno = ENOSYS; return failval; }                            \
        return f_(__VA_ARGS__);                                                 \
    } while (0)

/* ------------------------------------------------------------------------------------------------
 * Raw system calls used by the resolver (never the wrapped functions: no recursion).
 * ---------------------------------------------------------------------------------------------- */

static int raw_lexists(int dirfd, const char *path)
{
    struct stat st;
#ifdef SYS_newfstatat
    return syscall(SYS_newfstatat, dirfd, path, &st, AT_SYMLINK_NOFOLLOW) == 0;
#else
    return syscall(SYS_fstatat64, dirfd, path, &st, AT_SYMLINK_NOFOLLOW) == 0;
#endif
}

static int raw_lstat(int dirfd, const char *path, struct stat *st)
{
#ifdef SYS_newfstatat
    return (int)syscall(SYS_newfstatat, dirfd, path, st, AT_SYMLINK_NOFOLLOW);
#else
    return (int)syscall(SYS_fstatat64, dirfd, path, st, AT_SYMLINK_NOFOLLOW);
#endif
}

static int ascii_lower(int c)
{
    return (c >= 'A' && c <= 'Z') ? c + ('a' - 'A') : c;
}

static int ascii_casecmp_n(const char *a, const char *b, size_t n)
{
    for (size_t i = 0; i < n; i++) {
        int x = ascii_lower((unsigned char)a[i]), y = ascii_lower((unsigned char)b[i]);
        if (x != y)
            return x - y;
    }
    return 0;
}

struct wp_dirent64 {
    uint64_t d_ino;
    int64_t d_off;
    unsigned short d_reclen;
    unsigned char d_type;
    char d_name[];
};

/*
 * A small cache of directory contents, so that a program creating many files in one directory (an
 * install copying a tree) does not read the whole directory again for each new name: for the last
 * few directories scanned it keeps a Bloom filter of their lower-cased names, valid while the
 * directory's (dev, ino, mtime, ctime) stay the same. A name absent from a valid filter has no
 * case-insensitive match (no scan); a name maybe present is looked up by a scan. The changes this
 * library makes itself (create, rename, unlink, ...) update the filter and its version, so that
 * they do not invalidate it. The cache is taken with a try-lock: a thread that finds it busy (or a
 * child forked while another thread held it) scans instead, so nothing ever waits.
 */
#define WP_SLOTS 4
#define WP_BITS (1u << 19)

struct wp_slot {
    int valid;
    unsigned epoch;
    unsigned long gen;  /* changes with each fill */
    dev_t dev;
    ino_t ino;
    long mt_s, mt_ns, ct_s, ct_ns;
    unsigned long stamp;
    unsigned char bits[WP_BITS / 8];
};

static struct wp_slot wp_slots[WP_SLOTS];
static int wp_lock_word;
static int wp_slots_used;
static unsigned wp_epoch;  /* bumped (without the lock) to invalidate every slot */
static unsigned long wp_clock;

static int wp_trylock(void)
{
    return __atomic_exchange_n(&wp_lock_word, 1, __ATOMIC_ACQUIRE) == 0;
}

static void wp_unlock(void)
{
    __atomic_store_n(&wp_lock_word, 0, __ATOMIC_RELEASE);
}

static uint64_t wp_hash(const char *name, size_t len)
{
    uint64_t h = 1469598103934665603ULL;
    for (size_t i = 0; i < len; i++) {
        h ^= (unsigned char)ascii_lower((unsigned char)name[i]);
        h *= 1099511628211ULL;
    }
    return h ^ (h >> 29);
}

static void bloom_set(unsigned char *bits, uint64_t h)
{
    uint32_t a = (uint32_t)h & (WP_BITS - 1), b = (uint32_t)(h >> 32) & (WP_BITS - 1);
    bits[a >> 3] |= (unsigned char)(1u << (a & 7));
    bits[b >> 3] |= (unsigned char)(1u << (b & 7));
}

static int bloom_test(const unsigned char *bits, uint64_t h)
{
    uint32_t a = (uint32_t)h & (WP_BITS - 1), b = (uint32_t)(h >> 32) & (WP_BITS - 1);
    return (bits[a >> 3] & (1u << (a & 7))) && (bits[b >> 3] & (1u << (b & 7)));
}

static int slot_current(const struct wp_slot *s, const struct stat *st)
{
    return s->valid && s->epoch == __atomic_load_n(&wp_epoch, __ATOMIC_ACQUIRE) &&
           s->mt_s == (long)st->st_mtim.tv_sec && s->mt_ns == (long)st->st_mtim.tv_nsec &&
           s->ct_s == (long)st->st_ctim.tv_sec && s->ct_ns == (long)st->st_ctim.tv_nsec;
}

static void slot_set_version(struct wp_slot *s, const struct stat *st)
{
    s->mt_s = (long)st->st_mtim.tv_sec;
    s->mt_ns = (long)st->st_mtim.tv_nsec;
    s->ct_s = (long)st->st_ctim.tv_sec;
    s->ct_ns = (long)st->st_ctim.tv_nsec;
}

/* Called with the lock held. */
static struct wp_slot *slot_find(const struct stat *st)
{
    for (int i = 0; i < WP_SLOTS; i++)
        if (wp_slots[i].valid && wp_slots[i].dev == st->st_dev && wp_slots[i].ino == st->st_ino)
            return &wp_slots[i];
    return NULL;
}

static int raw_stat(int dirfd, const char *path, struct stat *st)
{
#ifdef SYS_newfstatat
    return (int)syscall(SYS_newfstatat, dirfd, path, st, 0);
#else
    return (int)syscall(SYS_fstatat64, dirfd, path, st, 0);
#endif
}

/*
 * Looks in directory DIR (relative to DIRFD; DIRST is its stat if known) for an entry equal to
 * NAME[0..LEN) without regard to ASCII case. On success writes the entry's name (same length) to
 * MATCH and returns 1. When several entries match, the smallest by strcmp wins, so the choice does
 * not depend on directory order.
 */
static int find_ci(int dirfd, const char *dir, const struct stat *dirst, const char *name,
                   size_t len, char *match)
{
    struct stat st;
    struct wp_slot *fill = NULL;
    uint64_t h = wp_hash(name, len);
    int have = 0;
    if (dirst) {
        st = *dirst;
        have = 1;
    } else {
        have = raw_stat(dirfd, dir, &st) == 0 && S_ISDIR(st.st_mode);
    }
    if (have && wp_trylock()) {
        struct wp_slot *s = slot_find(&st);
        if (s && slot_current(s, &st)) {
            int maybe = bloom_test(s->bits, h);
            s->stamp = ++wp_clock;
            wp_unlock();
            if (!maybe)
                return 0;
        } else {
            /* Rebuild this directory's slot, or take the least recently used one. */
            fill = s;
            if (!fill) {
                fill = &wp_slots[0];
                for (int i = 0; i < WP_SLOTS; i++) {
                    if (!wp_slots[i].valid) {
                        fill = &wp_slots[i];
                        break;
                    }
                    if (wp_slots[i].stamp < fill->stamp)
                        fill = &wp_slots[i];
                }
            }
            fill->valid = 0;
            fill->gen++;
            fill->epoch = __atomic_load_n(&wp_epoch, __ATOMIC_ACQUIRE);
            memset(fill->bits, 0, sizeof fill->bits);
        }
    }
    int found = 0, err = 0;
    int fd = (int)syscall(SYS_openat, dirfd, dir, O_RDONLY | O_DIRECTORY | O_CLOEXEC | O_NONBLOCK);
    if (fd < 0) {
        err = 1;
    } else {
        char buf[4096] __attribute__((aligned(8)));
        for (;;) {
            long n = syscall(SYS_getdents64, fd, buf, sizeof buf);
            if (n < 0)
                err = 1;
            if (n <= 0)
                break;
            for (long off = 0; off < n;) {
                struct wp_dirent64 *d = (struct wp_dirent64 *)(buf + off);
                off += d->d_reclen;
                size_t dl = strlen(d->d_name);
                if (fill)
                    bloom_set(fill->bits, wp_hash(d->d_name, dl));
                if (dl != len || ascii_casecmp_n(d->d_name, name, len) != 0)
                    continue;
                if (!found || memcmp(d->d_name, match, len) < 0) {
                    memcpy(match, d->d_name, len);
                    match[len] = '\0';
                    found = 1;
                }
            }
        }
        syscall(SYS_close, fd);
    }
    if (fill) {
        if (!err) {
            /* The version read before the scan: a change during the scan makes it stale. */
            fill->dev = st.st_dev;
            fill->ino = st.st_ino;
            slot_set_version(fill, &st);
            fill->stamp = ++wp_clock;
            fill->valid = 1;
            __atomic_store_n(&wp_slots_used, 1, __ATOMIC_RELAXED);
        }
        wp_unlock();
    }
    return found;
}

/*
 * Keeping the cache current across this process' own changes. wp_pre runs before the change: it
 * reads the directory's version and, for a name being ADDED, sets the name's bits in the slot
 * already (an early bit only ever makes the filter say "maybe"). wp_post runs after the change: if
 * the slot was current before and has not been refilled since, it takes the directory's new
 * version. Removed names keep their bits.
 * When the name could not be added beforehand (the lock was busy, or the name is only known after
 * the call, as for mkstemp), the change is announced by bumping the epoch, which invalidates all
 * slots: another thread's wp_post must never adopt a version holding a name the filter lacks.
 */
struct wp_pre {
    int ok;        /* the slot of the directory was current before the change */
    int bump;      /* after the change, invalidate every slot */
    int slot;      /* that slot, and its fill */
    unsigned long gen;
    struct stat st;
    size_t nlen;
    char name[NAME_MAX + 1];
    char dir[PATH_MAX];
};

/*
 * Set once, before main, in an svn process: svn takes its names from its (translated) arguments and
 * from the repository, in their exact case, and creates many files; there only paths holding a
 * backslash get the translation, so a checkout does not scan each directory for every new file.
 */
static int wp_exact_mode;

enum { WP_REMOVED = 0, WP_ADDED = 1, WP_ADDED_LATER = 2 };

static void wp_pre(int dirfd, const char *path, struct wp_pre *pre, int added)
{
    pre->ok = 0;
    pre->bump = 0;
    if (wp_exact_mode || !path || !path[0] || !__atomic_load_n(&wp_slots_used, __ATOMIC_RELAXED))
        return;
    int saved_errno = errno;
    if (added != WP_REMOVED)
        pre->bump = 1;
    size_t n = strlen(path);
    while (n > 1 && path[n - 1] == '/')
        n--;
    size_t k = n;
    while (k > 0 && path[k - 1] != '/')
        k--;
    size_t nlen = n - k;
    if (nlen == 0 || nlen > NAME_MAX || k >= PATH_MAX)
        goto out;
    memcpy(pre->name, path + k, nlen);
    pre->name[nlen] = '\0';
    pre->nlen = nlen;
    if (k == 0) {
        strcpy(pre->dir, ".");
    } else {
        memcpy(pre->dir, path, k);
        pre->dir[k] = '\0';
    }
    if (raw_stat(dirfd, pre->dir, &pre->st) != 0)
        goto out;
    for (int tries = 0; tries < 100; tries++) {
        if (wp_trylock()) {
            struct wp_slot *s = slot_find(&pre->st);
            if (s && slot_current(s, &pre->st)) {
                if (added == WP_ADDED)
                    bloom_set(s->bits, wp_hash(pre->name, pre->nlen));
                pre->ok = 1;
                pre->slot = (int)(s - wp_slots);
                pre->gen = s->gen;
            }
            wp_unlock();
            if (added == WP_ADDED)
                pre->bump = 0;
            break;
        }
    }
out:
    errno = saved_errno;
}

static void wp_post(int dirfd, const struct wp_pre *pre)
{
    if (pre->bump)
        __atomic_fetch_add(&wp_epoch, 1, __ATOMIC_ACQ_REL);
    if (!pre->ok || pre->bump)
        return;
    int saved_errno = errno;
    struct stat st;
    if (raw_stat(dirfd, pre->dir, &st) == 0 && wp_trylock()) {
        struct wp_slot *s = &wp_slots[pre->slot];
        if (s->gen == pre->gen && s->dev == st.st_dev && s->ino == st.st_ino &&
            slot_current(s, &pre->st))
            slot_set_version(s, &st);
        wp_unlock();
    }
    errno = saved_errno;
}

/* ------------------------------------------------------------------------------------------------
 * The translation.
 * ---------------------------------------------------------------------------------------------- */

enum {
    WP_PLAIN = 0,   /* existing target, or a new one whose last component is kept as written */
    WP_FRESH = 1,   /* mkstemp family: the last component is a fresh random name, never matched */
};

static int is_system_path(const char *p)
{
    static const char *const pre[] = { "/proc", "/sys", "/dev" };
    for (size_t i = 0; i < sizeof pre / sizeof pre[0]; i++) {
        size_t n = strlen(pre[i]);
        if (strncmp(p, pre[i], n) == 0 && (p[n] == '/' || p[n] == '\0'))
            return 1;
    }
    return 0;
}

/*
 * Backslash translation only: '\\' -> '/', and "<anything>/\\x" -> "/x" (the last such place wins,
 * as Path.Combine(a, "\\x") is "\\x" on Windows). Returns 0, or -1 if OUT (PATH_MAX) is too small.
 */
static int wp_text(const char *in, char *out)
{
    const char *start = in;
    for (const char *s = in; *s; s++)
        if (s[0] == '/' && s[1] == '\\')
            start = s + 1;              /* starts at the backslash, which becomes the root '/' */
    size_t n = strlen(start);
    if (n >= PATH_MAX)
        return -1;
    for (size_t i = 0; i < n; i++)
        out[i] = start[i] == '\\' ? '/' : start[i];
    out[n] = '\0';
    return 0;
}

/*
 * Case matching in place: BUF holds a path without backslashes. Every component that does not exist
 * as written is replaced by its case-insensitive match in its directory; the first component that
 * has no match, and everything after it, stay as written.
 */
static void wp_case(int dirfd, char *buf, int mode)
{
    if (is_system_path(buf))
        return;
    size_t len = strlen(buf);

    /*
     * The caller found BUF missing as written. Skip the leading part that exists as written: look
     * back from the parent of the last component for the longest existing directory (usually the
     * parent itself, then one stat is enough).
     */
    size_t s = 0;
    struct stat kst;
    int known = 0;
    size_t e = len;
    while (e > 0 && buf[e - 1] == '/')
        e--;
    for (;;) {
        while (e > 0 && buf[e - 1] != '/')
            e--;
        size_t pe = e;
        while (pe > 0 && buf[pe - 1] == '/')
            pe--;
        if (pe == 0) {
            s = e;  /* relative: from the start; absolute: after the root's slashes */
            break;
        }
        char c = buf[pe];
        buf[pe] = '\0';
        int ok = raw_stat(dirfd, buf, &kst) == 0 && S_ISDIR(kst.st_mode);
        buf[pe] = c;
        if (ok) {
            s = e;
            known = 1;
            break;
        }
        e = pe;
    }

    /* Then walk forward, matching each component that does not exist as written. */
    int first = 1;
    while (s < len) {
        while (s < len && buf[s] == '/')
            s++;
        if (s >= len)
            break;
        size_t ce = s;
        while (ce < len && buf[ce] != '/')
            ce++;
        size_t clen = ce - s;
        int last = 1;
        for (size_t k = ce; k < len; k++)
            if (buf[k] != '/') { last = 0; break; }
        const struct stat *dirst = (first && known) ? &kst : NULL;
        first = 0;
        if ((clen == 1 && buf[s] == '.') || (clen == 2 && buf[s] == '.' && buf[s + 1] == '.')) {
            s = ce;
            continue;
        }
        if (last && mode == WP_FRESH)
            return;
        int ok = 0;
        if (!last) {  /* the whole path is known to be missing */
            char saved = buf[ce];
            buf[ce] = '\0';
            ok = raw_lexists(dirfd, buf);
            buf[ce] = saved;
        }
        if (!ok) {
            char match[NAME_MAX + 1];
            int found = 0;
            if (clen <= NAME_MAX) {
                char name[NAME_MAX + 1];
                memcpy(name, buf + s, clen);
                name[clen] = '\0';
                char c0 = buf[s];
                buf[s] = '\0'; /* the directory: buf[0..s), "/" or "a/b/" */
                found = find_ci(dirfd, s == 0 ? "." : buf, dirst, name, clen, match);
                buf[s] = c0;
            }
            if (!found)
                return;
            memcpy(buf + s, match, clen);
        }
        s = ce;
    }
}

/*
 * Returns the path to hand to the real function: PATH itself when it needs nothing (the fast path:
 * no backslash and it exists as written), or BUF (PATH_MAX bytes) holding the translation.
 * errno is preserved. *HAD_BS (if given) tells whether the path held a backslash.
 */
static const char *wp_fix(int dirfd, const char *path, char *buf, int mode, int *had_bs)
{
    if (had_bs)
        *had_bs = 0;
    if (!path || !path[0])
        return path;
    int saved_errno = errno;
    const char *result = path;
    int bs = strchr(path, '\\') != NULL;
    if (had_bs)
        *had_bs = bs;
    if (!bs && wp_exact_mode)
        goto done;
    if (!bs) {
        if (raw_lexists(dirfd, path))
            goto done;
        if (mode == WP_FRESH) {
            /* mkstemp: parent exists as written -> pass through. */
            const char *slash = strrchr(path, '/');
            if (!slash)
                goto done;
            size_t n = (size_t)(slash - path);
            if (n == 0 || n >= PATH_MAX)
                goto done;
            memcpy(buf, path, n);
            buf[n] = '\0';
            if (raw_lexists(dirfd, buf))
                goto done;
        }
        if (strlen(path) >= PATH_MAX)
            goto done;
        strcpy(buf, path);
    } else {
        if (wp_text(path, buf) != 0)
            goto done;
        if (raw_lexists(dirfd, buf)) {
            result = buf;
            goto done;
        }
    }
    wp_case(dirfd, buf, mode);
    result = buf;
done:
    errno = saved_errno;
    return result;
}

/* Creates the missing parents of PATH (relative to DIRFD), as CreateDirectory does on Windows. */
static void wp_make_parents(int dirfd, const char *path)
{
    char tmp[PATH_MAX];
    int saved_errno = errno;
    size_t n = strlen(path);
    if (n >= PATH_MAX)
        return;
    memcpy(tmp, path, n + 1);
    while (n > 0 && tmp[n - 1] == '/')
        tmp[--n] = '\0';
    char *slash = strrchr(tmp, '/');
    if (!slash || slash == tmp)
        goto out;
    *slash = '\0';
    if (raw_lexists(dirfd, tmp))
        goto out;
    *slash = '/';
    for (size_t i = 1; i < n; i++) {
        if (tmp[i] == '/' && tmp[i - 1] != '/') {
            tmp[i] = '\0';
            if (!raw_lexists(dirfd, tmp) && syscall(SYS_mkdirat, dirfd, tmp, 0777) == 0)
                __atomic_fetch_add(&wp_epoch, 1, __ATOMIC_ACQ_REL);  /* see wp_pre */
            tmp[i] = '/';
        }
    }
out:
    errno = saved_errno;
}

#define FIX(dirfd, p, buf) wp_fix((dirfd), (p), (buf), WP_PLAIN, NULL)

/*
 * Calls the real NAME on a path P that this call adds to (ADDED) or removes from its directory,
 * keeping the directory cache current (wp_pre / wp_post).
 */
#define NOTED(dirfd, p, added, failval, name, ...)                              \
    do {                                                                        \
        name##_fn f_ = real_##name();                                           \
        if (!f_) { errno = ENOSYS; return failval; }                            \
        struct wp_pre pre_;                                                     \
        wp_pre((dirfd), (p), &pre_, (added));                                   \
        __typeof__(f_(__VA_ARGS__)) r_ = f_(__VA_ARGS__);                       \
        if (r_ != (failval) || pre_.bump)                                       \
            wp_post((dirfd), &pre_);                                            \
        return r_;                                                              \
    } while (0)

static int fopen_creates(const char *m)
{
    return m && (m[0] == 'w' || m[0] == 'a');
}

/* ------------------------------------------------------------------------------------------------
 * open family
 * ---------------------------------------------------------------------------------------------- */

static int needs_mode(int flags)
{
#ifdef O_TMPFILE
    if ((flags & O_TMPFILE) == O_TMPFILE)
        return 1;
#endif
    return (flags & O_CREAT) != 0;
}

#define GET_MODE(flags, mode)                                                   \
    mode_t mode = 0;                                                            \
    if (needs_mode(flags)) {                                                    \
        va_list ap_;                                                            \
        va_start(ap_, flags);                                                   \
        mode = (mode_t)va_arg(ap_, int);                                        \
        va_end(ap_);                                                            \
    }

REAL(int, open, (const char *, int, ...))
REAL(int, open64, (const char *, int, ...))
REAL(int, openat, (int, const char *, int, ...))
REAL(int, openat64, (int, const char *, int, ...))
REAL(int, __open_2, (const char *, int))
REAL(int, __open64_2, (const char *, int))
REAL(int, __openat_2, (int, const char *, int))
REAL(int, __openat64_2, (int, const char *, int))
REAL(int, creat, (const char *, mode_t))
REAL(int, creat64, (const char *, mode_t))
REAL(FILE *, fopen, (const char *, const char *))
REAL(FILE *, fopen64, (const char *, const char *))
REAL(FILE *, freopen, (const char *, const char *, FILE *))
REAL(FILE *, freopen64, (const char *, const char *, FILE *))

WP_EXPORT int open(const char *path, int flags, ...)
{
    GET_MODE(flags, mode);
    char b[PATH_MAX];
    const char *p = FIX(AT_FDCWD, path, b);
    if (flags & O_CREAT)
        NOTED(AT_FDCWD, p, WP_ADDED, -1, open, p, flags, mode);
    CALL_REAL(open, -1, p, flags, mode);
}

WP_EXPORT int open64(const char *path, int flags, ...)
{
    GET_MODE(flags, mode);
    char b[PATH_MAX];
    const char *p = FIX(AT_FDCWD, path, b);
    if (flags & O_CREAT)
        NOTED(AT_FDCWD, p, WP_ADDED, -1, open64, p, flags, mode);
    CALL_REAL(open64, -1, p, flags, mode);
}

WP_EXPORT int openat(int dirfd, const char *path, int flags, ...)
{
    GET_MODE(flags, mode);
    char b[PATH_MAX];
    const char *p = FIX(dirfd, path, b);
    if (flags & O_CREAT)
        NOTED(dirfd, p, WP_ADDED, -1, openat, dirfd, p, flags, mode);
    CALL_REAL(openat, -1, dirfd, p, flags, mode);
}

WP_EXPORT int openat64(int dirfd, const char *path, int flags, ...)
{
    GET_MODE(flags, mode);
    char b[PATH_MAX];
    const char *p = FIX(dirfd, path, b);
    if (flags & O_CREAT)
        NOTED(dirfd, p, WP_ADDED, -1, openat64, dirfd, p, flags, mode);
    CALL_REAL(openat64, -1, dirfd, p, flags, mode);
}

WP_EXPORT int __open_2(const char *path, int flags)
{
    char b[PATH_MAX];
    CALL_REAL(__open_2, -1, FIX(AT_FDCWD, path, b), flags);
}

WP_EXPORT int __open64_2(const char *path, int flags)
{
    char b[PATH_MAX];
    CALL_REAL(__open64_2, -1, FIX(AT_FDCWD, path, b), flags);
}

WP_EXPORT int __openat_2(int dirfd, const char *path, int flags)
{
    char b[PATH_MAX];
    CALL_REAL(__openat_2, -1, dirfd, FIX(dirfd, path, b), flags);
}

WP_EXPORT int __openat64_2(int dirfd, const char *path, int flags)
{
    char b[PATH_MAX];
    CALL_REAL(__openat64_2, -1, dirfd, FIX(dirfd, path, b), flags);
}

WP_EXPORT int creat(const char *path, mode_t mode)
{
    char b[PATH_MAX];
    const char *p = FIX(AT_FDCWD, path, b);
    NOTED(AT_FDCWD, p, WP_ADDED, -1, creat, p, mode);
}

WP_EXPORT int creat64(const char *path, mode_t mode)
{
    char b[PATH_MAX];
    const char *p = FIX(AT_FDCWD, path, b);
    NOTED(AT_FDCWD, p, WP_ADDED, -1, creat64, p, mode);
}

WP_EXPORT FILE *fopen(const char *path, const char *m)
{
    char b[PATH_MAX];
    const char *p = FIX(AT_FDCWD, path, b);
    if (fopen_creates(m))
        NOTED(AT_FDCWD, p, WP_ADDED, NULL, fopen, p, m);
    CALL_REAL(fopen, NULL, p, m);
}

WP_EXPORT FILE *fopen64(const char *path, const char *m)
{
    char b[PATH_MAX];
    const char *p = FIX(AT_FDCWD, path, b);
    if (fopen_creates(m))
        NOTED(AT_FDCWD, p, WP_ADDED, NULL, fopen64, p, m);
    CALL_REAL(fopen64, NULL, p, m);
}

WP_EXPORT FILE *freopen(const char *path, const char *m, FILE *f)
{
    char b[PATH_MAX];
    const char *p = FIX(AT_FDCWD, path, b);
    if (p && fopen_creates(m))
        NOTED(AT_FDCWD, p, WP_ADDED, NULL, freopen, p, m, f);
    CALL_REAL(freopen, NULL, p, m, f);
}

WP_EXPORT FILE *freopen64(const char *path, const char *m, FILE *f)
{
    char b[PATH_MAX];
    const char *p = FIX(AT_FDCWD, path, b);
    if (p && fopen_creates(m))
        NOTED(AT_FDCWD, p, WP_ADDED, NULL, freopen64, p, m, f);
    CALL_REAL(freopen64, NULL, p, m, f);
}

/* ------------------------------------------------------------------------------------------------
 * stat family
 * ---------------------------------------------------------------------------------------------- */

struct statx;
REAL(int, stat, (const char *, struct stat *))
REAL(int, stat64, (const char *, struct stat64 *))
REAL(int, lstat, (const char *, struct stat *))
REAL(int, lstat64, (const char *, struct stat64 *))
REAL(int, fstatat, (int, const char *, struct stat *, int))
REAL(int, fstatat64, (int, const char *, struct stat64 *, int))
REAL(int, newfstatat, (int, const char *, struct stat *, int))
REAL(int, __xstat, (int, const char *, struct stat *))
REAL(int, __xstat64, (int, const char *, struct stat64 *))
REAL(int, __lxstat, (int, const char *, struct stat *))
REAL(int, __lxstat64, (int, const char *, struct stat64 *))
REAL(int, __fxstatat, (int, int, const char *, struct stat *, int))
REAL(int, __fxstatat64, (int, int, const char *, struct stat64 *, int))
REAL(int, statx, (int, const char *, int, unsigned int, struct statx *))
REAL(int, statfs, (const char *, struct statfs *))
REAL(int, statfs64, (const char *, struct statfs64 *))
REAL(int, statvfs, (const char *, struct statvfs *))
REAL(int, statvfs64, (const char *, struct statvfs64 *))

int __xstat(int, const char *, struct stat *);
int __xstat64(int, const char *, struct stat64 *);
int __lxstat(int, const char *, struct stat *);
int __lxstat64(int, const char *, struct stat64 *);
int __fxstatat(int, int, const char *, struct stat *, int);
int __fxstatat64(int, int, const char *, struct stat64 *, int);
int newfstatat(int, const char *, struct stat *, int);
int statx(int, const char *, int, unsigned int, struct statx *);

WP_EXPORT int stat(const char *path, struct stat *st)
{
    char b[PATH_MAX];
    CALL_REAL(stat, -1, FIX(AT_FDCWD, path, b), st);
}

WP_EXPORT int stat64(const char *path, struct stat64 *st)
{
    char b[PATH_MAX];
    CALL_REAL(stat64, -1, FIX(AT_FDCWD, path, b), st);
}

WP_EXPORT int lstat(const char *path, struct stat *st)
{
    char b[PATH_MAX];
    CALL_REAL(lstat, -1, FIX(AT_FDCWD, path, b), st);
}

WP_EXPORT int lstat64(const char *path, struct stat64 *st)
{
    char b[PATH_MAX];
    CALL_REAL(lstat64, -1, FIX(AT_FDCWD, path, b), st);
}

WP_EXPORT int fstatat(int dirfd, const char *path, struct stat *st, int flags)
{
    char b[PATH_MAX];
    CALL_REAL(fstatat, -1, dirfd, FIX(dirfd, path, b), st, flags);
}

WP_EXPORT int fstatat64(int dirfd, const char *path, struct stat64 *st, int flags)
{
    char b[PATH_MAX];
    CALL_REAL(fstatat64, -1, dirfd, FIX(dirfd, path, b), st, flags);
}

WP_EXPORT int newfstatat(int dirfd, const char *path, struct stat *st, int flags)
{
    char b[PATH_MAX];
    const char *p = FIX(dirfd, path, b);
    newfstatat_fn f = real_newfstatat();
    if (f)
        return f(dirfd, p, st, flags);
    CALL_REAL(fstatat, -1, dirfd, p, st, flags);
}

WP_EXPORT int __xstat(int ver, const char *path, struct stat *st)
{
    char b[PATH_MAX];
    CALL_REAL(__xstat, -1, ver, FIX(AT_FDCWD, path, b), st);
}

WP_EXPORT int __xstat64(int ver, const char *path, struct stat64 *st)
{
    char b[PATH_MAX];
    CALL_REAL(__xstat64, -1, ver, FIX(AT_FDCWD, path, b), st);
}

WP_EXPORT int __lxstat(int ver, const char *path, struct stat *st)
{
    char b[PATH_MAX];
    CALL_REAL(__lxstat, -1, ver, FIX(AT_FDCWD, path, b), st);
}

WP_EXPORT int __lxstat64(int ver, const char *path, struct stat64 *st)
{
    char b[PATH_MAX];
    CALL_REAL(__lxstat64, -1, ver, FIX(AT_FDCWD, path, b), st);
}

WP_EXPORT int __fxstatat(int ver, int dirfd, const char *path, struct stat *st, int flags)
{
    char b[PATH_MAX];
    CALL_REAL(__fxstatat, -1, ver, dirfd, FIX(dirfd, path, b), st, flags);
}

WP_EXPORT int __fxstatat64(int ver, int dirfd, const char *path, struct stat64 *st, int flags)
{
    char b[PATH_MAX];
    CALL_REAL(__fxstatat64, -1, ver, dirfd, FIX(dirfd, path, b), st, flags);
}

WP_EXPORT int statx(int dirfd, const char *path, int flags, unsigned int mask, struct statx *st)
{
    char b[PATH_MAX];
    CALL_REAL(statx, -1, dirfd, FIX(dirfd, path, b), flags, mask, st);
}

WP_EXPORT int statfs(const char *path, struct statfs *st)
{
    char b[PATH_MAX];
    CALL_REAL(statfs, -1, FIX(AT_FDCWD, path, b), st);
}

WP_EXPORT int statfs64(const char *path, struct statfs64 *st)
{
    char b[PATH_MAX];
    CALL_REAL(statfs64, -1, FIX(AT_FDCWD, path, b), st);
}

WP_EXPORT int statvfs(const char *path, struct statvfs *st)
{
    char b[PATH_MAX];
    CALL_REAL(statvfs, -1, FIX(AT_FDCWD, path, b), st);
}

WP_EXPORT int statvfs64(const char *path, struct statvfs64 *st)
{
    char b[PATH_MAX];
    CALL_REAL(statvfs64, -1, FIX(AT_FDCWD, path, b), st);
}

/* ------------------------------------------------------------------------------------------------
 * access, chdir, directories
 * ---------------------------------------------------------------------------------------------- */

REAL(int, access, (const char *, int))
REAL(int, faccessat, (int, const char *, int, int))
REAL(int, euidaccess, (const char *, int))
REAL(int, eaccess, (const char *, int))
REAL(int, chdir, (const char *))
REAL(int, mkdir, (const char *, mode_t))
REAL(int, mkdirat, (int, const char *, mode_t))
REAL(int, rmdir, (const char *))
REAL(DIR *, opendir, (const char *))

WP_EXPORT int access(const char *path, int m)
{
    char b[PATH_MAX];
    CALL_REAL(access, -1, FIX(AT_FDCWD, path, b), m);
}

WP_EXPORT int faccessat(int dirfd, const char *path, int m, int flags)
{
    char b[PATH_MAX];
    CALL_REAL(faccessat, -1, dirfd, FIX(dirfd, path, b), m, flags);
}

WP_EXPORT int euidaccess(const char *path, int m)
{
    char b[PATH_MAX];
    CALL_REAL(euidaccess, -1, FIX(AT_FDCWD, path, b), m);
}

WP_EXPORT int eaccess(const char *path, int m)
{
    char b[PATH_MAX];
    CALL_REAL(eaccess, -1, FIX(AT_FDCWD, path, b), m);
}

WP_EXPORT int chdir(const char *path)
{
    char b[PATH_MAX];
    CALL_REAL(chdir, -1, FIX(AT_FDCWD, path, b));
}

WP_EXPORT int mkdir(const char *path, mode_t mode)
{
    char b[PATH_MAX];
    int bs;
    const char *p = wp_fix(AT_FDCWD, path, b, WP_PLAIN, &bs);
    if (bs)
        wp_make_parents(AT_FDCWD, p);
    NOTED(AT_FDCWD, p, WP_ADDED, -1, mkdir, p, mode);
}

WP_EXPORT int mkdirat(int dirfd, const char *path, mode_t mode)
{
    char b[PATH_MAX];
    int bs;
    const char *p = wp_fix(dirfd, path, b, WP_PLAIN, &bs);
    if (bs)
        wp_make_parents(dirfd, p);
    NOTED(dirfd, p, WP_ADDED, -1, mkdirat, dirfd, p, mode);
}

WP_EXPORT int rmdir(const char *path)
{
    char b[PATH_MAX];
    const char *p = FIX(AT_FDCWD, path, b);
    NOTED(AT_FDCWD, p, WP_REMOVED, -1, rmdir, p);
}

WP_EXPORT DIR *opendir(const char *path)
{
    char b[PATH_MAX];
    CALL_REAL(opendir, NULL, FIX(AT_FDCWD, path, b));
}

/* ------------------------------------------------------------------------------------------------
 * rename, link, unlink
 * ---------------------------------------------------------------------------------------------- */

REAL(int, rename, (const char *, const char *))
REAL(int, renameat, (int, const char *, int, const char *))
REAL(int, renameat2, (int, const char *, int, const char *, unsigned int))
REAL(int, link, (const char *, const char *))
REAL(int, linkat, (int, const char *, int, const char *, int))
REAL(int, symlink, (const char *, const char *))
REAL(int, symlinkat, (const char *, int, const char *))
REAL(int, unlink, (const char *))
REAL(int, unlinkat, (int, const char *, int))
REAL(int, remove, (const char *))

int renameat2(int, const char *, int, const char *, unsigned int);

/*
 * A rename that only changes case ("file" -> "FILE"): the destination was matched to the source
 * itself; keep the destination's last component as written, as Windows does.
 */
static const char *wp_fix_rename_dest(int odirfd, const char *src, int ndirfd, const char *dst,
                                      char *b)
{
    const char *p = FIX(ndirfd, dst, b);
    if (!src || !dst || p != b)
        return p;
    int saved_errno = errno;
    char t[PATH_MAX];
    const char *as_written = dst;
    if (strchr(dst, '\\')) {
        if (wp_text(dst, t) != 0)
            goto out;
        as_written = t;
    }
    if (strcmp(as_written, b) == 0)
        goto out;
    struct stat a, c;
    if (raw_lstat(odirfd, src, &a) != 0 || raw_lstat(ndirfd, b, &c) != 0)
        goto out;
    if (a.st_dev != c.st_dev || a.st_ino != c.st_ino)
        goto out;
    /* Same file: keep the matched parents and the written last component. */
    const char *wl = strrchr(as_written, '/');
    wl = wl ? wl + 1 : as_written;
    char *bl = strrchr(b, '/');
    bl = bl ? bl + 1 : b;
    if (strlen(wl) == strlen(bl))
        memcpy(bl, wl, strlen(wl));
out:
    errno = saved_errno;
    return p;
}

/* Runs a rename-like call with the directory cache kept current for both names. */
#define RENAME_BODY(od, po, nd, pn, name, ...)                                  \
    do {                                                                        \
        name##_fn f_ = real_##name();                                           \
        if (!f_) { errno = ENOSYS; return -1; }                                 \
        struct wp_pre pre1_, pre2_;                                             \
        wp_pre((od), (po), &pre1_, WP_REMOVED);                                 \
        wp_pre((nd), (pn), &pre2_, WP_ADDED);                                   \
        int r_ = f_(__VA_ARGS__);                                               \
        if (r_ == 0 || pre2_.bump) {                                            \
            wp_post((od), &pre1_);                                              \
            wp_post((nd), &pre2_);                                              \
        }                                                                       \
        return r_;                                                              \
    } while (0)

WP_EXPORT int rename(const char *o, const char *n)
{
    char b1[PATH_MAX], b2[PATH_MAX];
    const char *po = FIX(AT_FDCWD, o, b1);
    const char *pn = wp_fix_rename_dest(AT_FDCWD, po, AT_FDCWD, n, b2);
    RENAME_BODY(AT_FDCWD, po, AT_FDCWD, pn, rename, po, pn);
}

WP_EXPORT int renameat(int od, const char *o, int nd, const char *n)
{
    char b1[PATH_MAX], b2[PATH_MAX];
    const char *po = FIX(od, o, b1);
    const char *pn = wp_fix_rename_dest(od, po, nd, n, b2);
    RENAME_BODY(od, po, nd, pn, renameat, od, po, nd, pn);
}

WP_EXPORT int renameat2(int od, const char *o, int nd, const char *n, unsigned int flags)
{
    char b1[PATH_MAX], b2[PATH_MAX];
    const char *po = FIX(od, o, b1);
    const char *pn = wp_fix_rename_dest(od, po, nd, n, b2);
    RENAME_BODY(od, po, nd, pn, renameat2, od, po, nd, pn, flags);
}

WP_EXPORT int link(const char *o, const char *n)
{
    char b1[PATH_MAX], b2[PATH_MAX];
    const char *po = FIX(AT_FDCWD, o, b1), *pn = FIX(AT_FDCWD, n, b2);
    NOTED(AT_FDCWD, pn, WP_ADDED, -1, link, po, pn);
}

WP_EXPORT int linkat(int od, const char *o, int nd, const char *n, int flags)
{
    char b1[PATH_MAX], b2[PATH_MAX];
    const char *po = FIX(od, o, b1), *pn = FIX(nd, n, b2);
    NOTED(nd, pn, WP_ADDED, -1, linkat, od, po, nd, pn, flags);
}

/* The target of a symbolic link is stored as text: it only gets the backslash translation. */
static const char *wp_link_target(const char *target, char *b)
{
    if (target && strchr(target, '\\') && wp_text(target, b) == 0)
        return b;
    return target;
}

WP_EXPORT int symlink(const char *target, const char *lp)
{
    char b1[PATH_MAX], b2[PATH_MAX];
    const char *t = wp_link_target(target, b1), *pl = FIX(AT_FDCWD, lp, b2);
    NOTED(AT_FDCWD, pl, WP_ADDED, -1, symlink, t, pl);
}

WP_EXPORT int symlinkat(const char *target, int nd, const char *lp)
{
    char b1[PATH_MAX], b2[PATH_MAX];
    const char *t = wp_link_target(target, b1), *pl = FIX(nd, lp, b2);
    NOTED(nd, pl, WP_ADDED, -1, symlinkat, t, nd, pl);
}

WP_EXPORT int unlink(const char *path)
{
    char b[PATH_MAX];
    const char *p = FIX(AT_FDCWD, path, b);
    NOTED(AT_FDCWD, p, WP_REMOVED, -1, unlink, p);
}

WP_EXPORT int unlinkat(int dirfd, const char *path, int flags)
{
    char b[PATH_MAX];
    const char *p = FIX(dirfd, path, b);
    NOTED(dirfd, p, WP_REMOVED, -1, unlinkat, dirfd, p, flags);
}

WP_EXPORT int remove(const char *path)
{
    char b[PATH_MAX];
    const char *p = FIX(AT_FDCWD, path, b);
    NOTED(AT_FDCWD, p, WP_REMOVED, -1, remove, p);
}

/* ------------------------------------------------------------------------------------------------
 * times, modes, owners, sizes, links
 * ---------------------------------------------------------------------------------------------- */

REAL(int, utimes, (const char *, const struct timeval *))
REAL(int, lutimes, (const char *, const struct timeval *))
REAL(int, futimesat, (int, const char *, const struct timeval *))
REAL(int, utime, (const char *, const struct utimbuf *))
REAL(int, utimensat, (int, const char *, const struct timespec *, int))
REAL(int, chmod, (const char *, mode_t))
REAL(int, fchmodat, (int, const char *, mode_t, int))
REAL(int, chown, (const char *, uid_t, gid_t))
REAL(int, lchown, (const char *, uid_t, gid_t))
REAL(int, fchownat, (int, const char *, uid_t, gid_t, int))
REAL(int, truncate, (const char *, off_t))
REAL(int, truncate64, (const char *, off64_t))
REAL(char *, realpath, (const char *, char *))
REAL(ssize_t, readlink, (const char *, char *, size_t))
REAL(ssize_t, readlinkat, (int, const char *, char *, size_t))

WP_EXPORT int utimes(const char *path, const struct timeval tv[2])
{
    char b[PATH_MAX];
    CALL_REAL(utimes, -1, FIX(AT_FDCWD, path, b), tv);
}

WP_EXPORT int lutimes(const char *path, const struct timeval tv[2])
{
    char b[PATH_MAX];
    CALL_REAL(lutimes, -1, FIX(AT_FDCWD, path, b), tv);
}

WP_EXPORT int futimesat(int dirfd, const char *path, const struct timeval tv[2])
{
    char b[PATH_MAX];
    CALL_REAL(futimesat, -1, dirfd, FIX(dirfd, path, b), tv);
}

WP_EXPORT int utime(const char *path, const struct utimbuf *t)
{
    char b[PATH_MAX];
    CALL_REAL(utime, -1, FIX(AT_FDCWD, path, b), t);
}

WP_EXPORT int utimensat(int dirfd, const char *path, const struct timespec ts[2], int flags)
{
    char b[PATH_MAX];
    /* A NULL path sets the times of DIRFD itself: FIX passes NULL through. */
    CALL_REAL(utimensat, -1, dirfd, FIX(dirfd, path, b), ts, flags);
}

WP_EXPORT int chmod(const char *path, mode_t mode)
{
    char b[PATH_MAX];
    CALL_REAL(chmod, -1, FIX(AT_FDCWD, path, b), mode);
}

WP_EXPORT int fchmodat(int dirfd, const char *path, mode_t mode, int flags)
{
    char b[PATH_MAX];
    CALL_REAL(fchmodat, -1, dirfd, FIX(dirfd, path, b), mode, flags);
}

WP_EXPORT int chown(const char *path, uid_t u, gid_t g)
{
    char b[PATH_MAX];
    CALL_REAL(chown, -1, FIX(AT_FDCWD, path, b), u, g);
}

WP_EXPORT int lchown(const char *path, uid_t u, gid_t g)
{
    char b[PATH_MAX];
    CALL_REAL(lchown, -1, FIX(AT_FDCWD, path, b), u, g);
}

WP_EXPORT int fchownat(int dirfd, const char *path, uid_t u, gid_t g, int flags)
{
    char b[PATH_MAX];
    CALL_REAL(fchownat, -1, dirfd, FIX(dirfd, path, b), u, g, flags);
}

WP_EXPORT int truncate(const char *path, off_t len)
{
    char b[PATH_MAX];
    CALL_REAL(truncate, -1, FIX(AT_FDCWD, path, b), len);
}

WP_EXPORT int truncate64(const char *path, off64_t len)
{
    char b[PATH_MAX];
    CALL_REAL(truncate64, -1, FIX(AT_FDCWD, path, b), len);
}

WP_EXPORT char *realpath(const char *path, char *resolved)
{
    char b[PATH_MAX];
    CALL_REAL(realpath, NULL, FIX(AT_FDCWD, path, b), resolved);
}

WP_EXPORT ssize_t readlink(const char *path, char *buf, size_t size)
{
    char b[PATH_MAX];
    CALL_REAL(readlink, -1, FIX(AT_FDCWD, path, b), buf, size);
}

WP_EXPORT ssize_t readlinkat(int dirfd, const char *path, char *buf, size_t size)
{
    char b[PATH_MAX];
    CALL_REAL(readlinkat, -1, dirfd, FIX(dirfd, path, b), buf, size);
}

/* ------------------------------------------------------------------------------------------------
 * mkstemp family: the template is filled in place. Translate into a copy, let the real function
 * fill the copy, then write the filled "XXXXXX" back into the caller's template at its own place,
 * so the caller's string keeps its length (and still names the same file through this library).
 * ---------------------------------------------------------------------------------------------- */

REAL(int, mkstemp, (char *))
REAL(int, mkstemp64, (char *))
REAL(int, mkostemp, (char *, int))
REAL(int, mkostemp64, (char *, int))
REAL(int, mkstemps, (char *, int))
REAL(int, mkstemps64, (char *, int))
REAL(int, mkostemps, (char *, int, int))
REAL(int, mkostemps64, (char *, int, int))
REAL(char *, mkdtemp, (char *))

/* Returns the template to pass: TMPL itself, or B holding the translated copy. */
static char *wp_tmpl_in(char *tmpl, char *b)
{
    if (!tmpl)
        return tmpl;
    const char *p = wp_fix(AT_FDCWD, tmpl, b, WP_FRESH, NULL);
    return p == b ? b : tmpl;
}

static void wp_tmpl_out(char *tmpl, const char *b, int suffixlen)
{
    if (b == tmpl || suffixlen < 0)
        return;
    size_t lo = strlen(tmpl), ln = strlen(b), k = (size_t)suffixlen + 6;
    if (lo < k || ln < k)
        return;
    memcpy(tmpl + lo - k, b + ln - k, 6);
}

#define MKSTEMP_BODY(name, suffixlen, ...)                                      \
    char b[PATH_MAX];                                                           \
    char *p = wp_tmpl_in(tmpl, b);                                              \
    name##_fn f = real_##name();                                                \
    if (!f) { errno = ENOSYS; return -1; }                                      \
    struct wp_pre pre;                                                          \
    wp_pre(AT_FDCWD, p, &pre, WP_ADDED_LATER);                                  \
    int fd = f(p, ##__VA_ARGS__);                                               \
    wp_post(AT_FDCWD, &pre);                                                    \
    if (fd >= 0) {                                                              \
        int e_ = errno;                                                         \
        wp_tmpl_out(tmpl, p, (suffixlen));                                      \
        errno = e_;                                                             \
    }                                                                           \
    return fd;

WP_EXPORT int mkstemp(char *tmpl) { MKSTEMP_BODY(mkstemp, 0) }
WP_EXPORT int mkstemp64(char *tmpl) { MKSTEMP_BODY(mkstemp64, 0) }
WP_EXPORT int mkostemp(char *tmpl, int flags) { MKSTEMP_BODY(mkostemp, 0, flags) }
WP_EXPORT int mkostemp64(char *tmpl, int flags) { MKSTEMP_BODY(mkostemp64, 0, flags) }
WP_EXPORT int mkstemps(char *tmpl, int sl) { MKSTEMP_BODY(mkstemps, sl, sl) }
WP_EXPORT int mkstemps64(char *tmpl, int sl) { MKSTEMP_BODY(mkstemps64, sl, sl) }
WP_EXPORT int mkostemps(char *tmpl, int sl, int flags) { MKSTEMP_BODY(mkostemps, sl, sl, flags) }
WP_EXPORT int mkostemps64(char *tmpl, int sl, int flags)
{
    MKSTEMP_BODY(mkostemps64, sl, sl, flags)
}

WP_EXPORT char *mkdtemp(char *tmpl)
{
    char b[PATH_MAX];
    char *p = wp_tmpl_in(tmpl, b);
    mkdtemp_fn f = real_mkdtemp();
    if (!f) { errno = ENOSYS; return NULL; }
    struct wp_pre pre;
    wp_pre(AT_FDCWD, p, &pre, WP_ADDED_LATER);
    char *r = f(p);
    wp_post(AT_FDCWD, &pre);
    if (!r)
        return NULL;
    int e = errno;
    wp_tmpl_out(tmpl, p, 0);
    errno = e;
    return tmpl;
}

/* ------------------------------------------------------------------------------------------------
 * exec: the program path is translated; the arguments of svn that hold a backslash too.
 * ---------------------------------------------------------------------------------------------- */

REAL(int, execve, (const char *, char *const[], char *const[]))
REAL(int, execv, (const char *, char *const[]))
REAL(int, execvp, (const char *, char *const[]))
REAL(int, execvpe, (const char *, char *const[], char *const[]))
REAL(int, posix_spawn, (pid_t *, const char *, const posix_spawn_file_actions_t *,
                        const posix_spawnattr_t *, char *const[], char *const[]))
REAL(int, posix_spawnp, (pid_t *, const char *, const posix_spawn_file_actions_t *,
                         const posix_spawnattr_t *, char *const[], char *const[]))

static int is_svn(const char *prog)
{
    if (!prog)
        return 0;
    const char *s = prog;
    for (const char *q = prog; *q; q++)
        if (*q == '/' || *q == '\\')
            s = q + 1;
    return strcmp(s, "svn") == 0 || ascii_casecmp_n(s, "svn.exe", 8) == 0;
}

/* svn options whose value is not a path: their values are left alone. */
static int svn_value_option(const char *a, int *inline_value)
{
    static const char *const longs[] = {
        "--message", "--username", "--password", "--with-revprop", "--config-option",
        "--search", "--search-and", "--revision", "--change", "--encoding", "--depth",
        "--set-depth", "--accept", "--native-eol", "--extensions", "--limit", "--changelist",
        "--cl", "--editor-cmd", "--diff-cmd", "--diff3-cmd",
    };
    static const char shorts[] = "mrcxl";
    *inline_value = 0;
    if (a[0] != '-')
        return 0;
    if (a[1] == '-') {
        for (size_t i = 0; i < sizeof longs / sizeof longs[0]; i++) {
            size_t n = strlen(longs[i]);
            if (strncmp(a, longs[i], n) == 0) {
                if (a[n] == '\0')
                    return 1;
                if (a[n] == '=') {
                    *inline_value = 1;
                    return 1;
                }
            }
        }
        return 0;
    }
    if (a[1] && strchr(shorts, a[1])) {
        if (a[2] != '\0')
            *inline_value = 1;
        return 1;
    }
    return 0;
}

struct wp_argv {
    char **argv;  /* the argv to pass */
    void *mem;    /* mmap'ed memory (NULL if ARGV is the caller's) */
    size_t len;
};

static void wp_argv_free(struct wp_argv *a);

/*
 * Builds a translated argv for svn in memory from mmap (usable between fork and exec). Arguments
 * holding '\\' that are not URLs and not values of non-path options get the path translation.
 */
static void wp_svn_argv(char *const argv[], struct wp_argv *out)
{
    out->argv = (char **)argv;
    out->mem = NULL;
    out->len = 0;
    if (!argv)
        return;
    size_t argc = 0, nbs = 0;
    for (; argv[argc]; argc++)
        if (argc > 0 && strchr(argv[argc], '\\') && !strstr(argv[argc], "://"))
            nbs++;
    if (nbs == 0)
        return;
    int saved_errno = errno;
    size_t len = (argc + 1) * sizeof(char *) + nbs * PATH_MAX;
    void *mem = mmap(NULL, len, PROT_READ | PROT_WRITE, MAP_PRIVATE | MAP_ANONYMOUS, -1, 0);
    if (mem == MAP_FAILED) {
        errno = saved_errno;
        return;
    }
    char **nv = (char **)mem;
    char *space = (char *)mem + (argc + 1) * sizeof(char *);
    int skip_next = 0, operands_only = 0;
    for (size_t i = 0; i < argc; i++) {
        char *a = argv[i];
        nv[i] = a;
        if (i == 0)
            continue;
        if (skip_next) {
            skip_next = 0;
            continue;
        }
        if (!operands_only) {
            if (strcmp(a, "--") == 0) {
                operands_only = 1;
                continue;
            }
            int inl;
            if (svn_value_option(a, &inl)) {
                if (!inl)
                    skip_next = 1;
                continue;
            }
        }
        if (!strchr(a, '\\') || strstr(a, "://"))
            continue;
        char *b = space;
        space += PATH_MAX;
        const char *p = wp_fix(AT_FDCWD, a, b, WP_PLAIN, NULL);
        if (p == b)
            nv[i] = b;
    }
    nv[argc] = NULL;
    out->argv = nv;
    out->mem = mem;
    out->len = len;
    errno = saved_errno;
}

/*
 * svn started by a process that is not itself preloaded (a shell with LD_PRELOAD exported) gets its
 * arguments translated here, before its main runs: glibc hands argc/argv to the constructors of
 * preloaded libraries, and the translation never makes a string longer, so it is done in place.
 */
__attribute__((constructor)) static void wp_init(int argc, char **argv, char **envp)
{
    (void)envp;
    if (argc < 2 || !argv || !argv[0])
        return;
    int svn = is_svn(argv[0]);
    if (!svn) {
        char exe[PATH_MAX];
        long n = syscall(SYS_readlinkat, AT_FDCWD, "/proc/self/exe", exe, sizeof exe - 1);
        if (n > 0) {
            exe[n] = '\0';
            svn = is_svn(exe);
        }
    }
    if (!svn)
        return;
    wp_exact_mode = 1;
    struct wp_argv a;
    wp_svn_argv(argv, &a);
    if (!a.mem)
        return;
    for (int i = 1; i < argc && argv[i]; i++) {
        if (a.argv[i] != argv[i] && strlen(a.argv[i]) <= strlen(argv[i]))
            strcpy(argv[i], a.argv[i]);
    }
    wp_argv_free(&a);
}

static void wp_argv_free(struct wp_argv *a)
{
    if (a->mem) {
        int e = errno;
        munmap(a->mem, a->len);
        errno = e;
    }
}

/* For execvp/posix_spawnp: a name without any separator is looked up in PATH, left as is. */
static const char *wp_fix_prog_p(const char *file, char *b)
{
    if (file && (strchr(file, '/') || strchr(file, '\\')))
        return FIX(AT_FDCWD, file, b);
    return file;
}

WP_EXPORT int execve(const char *path, char *const argv[], char *const envp[])
{
    char b[PATH_MAX];
    const char *p = FIX(AT_FDCWD, path, b);
    struct wp_argv a = { (char **)argv, NULL, 0 };
    if (is_svn(p))
        wp_svn_argv(argv, &a);
    execve_fn f = real_execve();
    int r = f ? f(p, a.argv, envp) : (errno = ENOSYS, -1);
    wp_argv_free(&a);
    return r;
}

WP_EXPORT int execv(const char *path, char *const argv[])
{
    char b[PATH_MAX];
    const char *p = FIX(AT_FDCWD, path, b);
    struct wp_argv a = { (char **)argv, NULL, 0 };
    if (is_svn(p))
        wp_svn_argv(argv, &a);
    execv_fn f = real_execv();
    int r = f ? f(p, a.argv) : (errno = ENOSYS, -1);
    wp_argv_free(&a);
    return r;
}

WP_EXPORT int execvp(const char *file, char *const argv[])
{
    char b[PATH_MAX];
    const char *p = wp_fix_prog_p(file, b);
    struct wp_argv a = { (char **)argv, NULL, 0 };
    if (is_svn(p))
        wp_svn_argv(argv, &a);
    execvp_fn f = real_execvp();
    int r = f ? f(p, a.argv) : (errno = ENOSYS, -1);
    wp_argv_free(&a);
    return r;
}

WP_EXPORT int execvpe(const char *file, char *const argv[], char *const envp[])
{
    char b[PATH_MAX];
    const char *p = wp_fix_prog_p(file, b);
    struct wp_argv a = { (char **)argv, NULL, 0 };
    if (is_svn(p))
        wp_svn_argv(argv, &a);
    execvpe_fn f = real_execvpe();
    int r = f ? f(p, a.argv, envp) : (errno = ENOSYS, -1);
    wp_argv_free(&a);
    return r;
}

WP_EXPORT int posix_spawn(pid_t *pid, const char *path, const posix_spawn_file_actions_t *fa,
                          const posix_spawnattr_t *attr, char *const argv[], char *const envp[])
{
    char b[PATH_MAX];
    const char *p = FIX(AT_FDCWD, path, b);
    struct wp_argv a = { (char **)argv, NULL, 0 };
    if (is_svn(p))
        wp_svn_argv(argv, &a);
    posix_spawn_fn f = real_posix_spawn();
    int r = f ? f(pid, p, fa, attr, a.argv, envp) : ENOSYS;
    wp_argv_free(&a);
    return r;
}

WP_EXPORT int posix_spawnp(pid_t *pid, const char *file, const posix_spawn_file_actions_t *fa,
                           const posix_spawnattr_t *attr, char *const argv[], char *const envp[])
{
    char b[PATH_MAX];
    const char *p = wp_fix_prog_p(file, b);
    struct wp_argv a = { (char **)argv, NULL, 0 };
    if (is_svn(p))
        wp_svn_argv(argv, &a);
    posix_spawnp_fn f = real_posix_spawnp();
    int r = f ? f(pid, p, fa, attr, a.argv, envp) : ENOSYS;
    wp_argv_free(&a);
    return r;
}
