/* Stand-in for the maker's native XvidWrap.dll, which can't be had: the three functions that
 * lordaTor's XvidDecoderWrap imports, over Debian's libxvidcore. A decoder is named by an int
 * that is never reused, so deleting one twice is harmless. Decoded frames are written as 24-bit
 * bottom-up BGR rows (width * 3 bytes each), the layout DVRVideoReceiver cuts its tiles from. */
#include <pthread.h>
#include <string.h>
#include <xvid.h>

#define SLOTS 256

static struct { int id; void *handle; int width; } slots[SLOTS];
static int nextId = 1;
static pthread_mutex_t lock = PTHREAD_MUTEX_INITIALIZER;

int GetXvidDecoder(void)
{
    xvid_gbl_init_t init;
    xvid_dec_create_t create;
    int i, id = -1;

    memset(&init, 0, sizeof(init));
    init.version = XVID_VERSION;
    xvid_global(NULL, XVID_GBL_INIT, &init, NULL);
    memset(&create, 0, sizeof(create));
    create.version = XVID_VERSION;
    if (xvid_decore(NULL, XVID_DEC_CREATE, &create, NULL) < 0)
        return -1;
    pthread_mutex_lock(&lock);
    for (i = 0; i < SLOTS && id < 0; i++) {
        if (slots[(nextId + i) % SLOTS].handle == NULL) {
            id = nextId + i;
            slots[id % SLOTS].id = id;
            slots[id % SLOTS].handle = create.handle;
            slots[id % SLOTS].width = 0;
            nextId = id + 1;
        }
    }
    pthread_mutex_unlock(&lock);
    if (id < 0)
        xvid_decore(create.handle, XVID_DEC_DESTROY, NULL, NULL);
    return id;
}

void DeleteXvidDecoder(int id)
{
    void *handle = NULL;

    pthread_mutex_lock(&lock);
    if (id > 0 && slots[id % SLOTS].id == id) {
        handle = slots[id % SLOTS].handle;
        slots[id % SLOTS].handle = NULL;
        slots[id % SLOTS].id = 0;
    }
    pthread_mutex_unlock(&lock);
    if (handle != NULL)
        xvid_decore(handle, XVID_DEC_DESTROY, NULL, NULL);
}

/* Decodes the VOL or the frame at istream; returns the bytes used once a picture was decoded,
 * else 0. With isOnlyDecode the picture updates the decoder's state and is not written out. */
int DecodeMpeg4(int id, unsigned char *istream, unsigned char *ostream, int istream_size, int isOnlyDecode)
{
    xvid_dec_frame_t frame;
    xvid_dec_stats_t stats;
    int used = 0, n;

    if (id <= 0 || slots[id % SLOTS].id != id || istream == NULL)
        return 0;
    while (used < istream_size) {
        memset(&frame, 0, sizeof(frame));
        memset(&stats, 0, sizeof(stats));
        frame.version = XVID_VERSION;
        stats.version = XVID_VERSION;
        frame.general = XVID_LOWDELAY;
        frame.bitstream = istream + used;
        frame.length = istream_size - used;
        frame.output.csp = XVID_CSP_NULL;
        if (!isOnlyDecode && ostream != NULL && slots[id % SLOTS].width > 0) {
            frame.output.csp = XVID_CSP_BGR | XVID_CSP_VFLIP;
            frame.output.plane[0] = ostream;
            frame.output.stride[0] = slots[id % SLOTS].width * 3;
        }
        n = xvid_decore(slots[id % SLOTS].handle, XVID_DEC_DECODE, &frame, &stats);
        if (n <= 0)
            return 0;
        used += n;
        if (stats.type == XVID_TYPE_VOL)
            slots[id % SLOTS].width = stats.data.vol.width;
        else if (stats.type > 0)
            return used;
    }
    return 0;
}
