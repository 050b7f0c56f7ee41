/*
 * Stand-in: the three KERNEL32.DLL calls that the drop target makes on the HGLOBAL a host hands
 * it, for Mono on Linux, which has no KERNEL32. A block from Marshal.AllocHGlobal is a malloc
 * block, so locking gives the block itself and its size is malloc's usable size.
 * ALPEdiusShareServer.dll.config maps KERNEL32.DLL to this library.
 */
#include <malloc.h>
#include <stdint.h>

void *GlobalLock(void *hMem)
{
    return hMem;
}

int32_t GlobalUnlock(void *hMem)
{
    return 1;
}

uint32_t GlobalSize(void *hMem)
{
    return hMem ? (uint32_t)malloc_usable_size(hMem) : 0;
}
