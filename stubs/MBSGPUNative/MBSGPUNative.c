/*
 * Stand-in for the native half of MBSGPUNativeWrapper (the CUDA library the C++/CLI wrapper
 * is built over; not in the project). It holds only the entry points the managed CLI classes
 * reach when they are created: memory (operator new/delete), the native model and the
 * calculation applications and the render view. There is no CUDA device here: each is built without
 * one and says so on standard error; the calculations themselves are not available.
 */
#include <stdio.h>
#include <stdlib.h>

void *new(unsigned long long size) { return calloc(1, size); }

/* Serves both delete(void*) and delete(void*, size). */
void delete(void *p, unsigned long long size) { free(p); }

void *ConstructModelDetails(void *md) { return md; }

static void *NoDevice(void *app, const char *name, int width, int height, int calcType)
{
    fprintf(stderr, "%s (%dx%d, calculation type %d): no CUDA device.\n", name, width, height, calcType);
    return app;
}

void *RunVSCCalculation(void *app, int width, int height, int calcType, int tdrDelay, int typeToIgnore)
{
    return NoDevice(app, "VSC application", width, height, calcType);
}

void *RunAseCalculation(void *app, int width, int height, int calcType, int tdrDelay)
{
    return NoDevice(app, "ASE application", width, height, calcType);
}

void *RunDaylightCalculation(void *app, int width, int height, int calcType, int tdrDelay)
{
    return NoDevice(app, "Daylight application", width, height, calcType);
}

void *RunAmenityCalculation(void *app, int width, int height, int tdrDelay, int typeToIgnore)
{
    fprintf(stderr, "Amenity application (%dx%d): no CUDA device.\n", width, height);
    return app;
}

void *RunRolCalculation(void *app, int width, int height, int calcType, int tdrDelay)
{
    return NoDevice(app, "ROL application", width, height, calcType);
}

void *RunSdaCalculation(void *app, int width, int height, int calcType, int tdrDelay)
{
    return NoDevice(app, "SDA application", width, height, calcType);
}

void *RunDibreeamCalculation(void *app, int width, int height, int calcType, int tdrDelay)
{
    return NoDevice(app, "DIBREEAM application", width, height, calcType);
}

void *RunSgaCalculation(void *app, int width, int height, int calcType, int tdrDelay)
{
    return NoDevice(app, "SGA application", width, height, calcType);
}

void *CreateRenderView(void *app, int width, int height)
{
    fprintf(stderr, "Render view (%dx%d): no CUDA device.\n", width, height);
    return app;
}
