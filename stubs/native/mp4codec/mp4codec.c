/* Stand-in for the native mp4codec library (CamCapture.cs): a plain state holder. It keeps the
 * clip being recorded and counts the frames handed to it; it encodes nothing. endVideo writes one
 * short text line into the clip file (frame count and size), saveVideo copies that line. */
#include <stdio.h>
#include <string.h>

static char current[4096];
static int frames, frame_width, frame_height;

void initVideo(const char *fileName)
{
    snprintf(current, sizeof current, "%s", fileName ? fileName : "");
    frames = 0;
    frame_width = frame_height = 0;
}

void addFrame(const unsigned char *rgb, int width, int height)
{
    (void)rgb;
    if (current[0] == '\0') return;
    frames++;
    frame_width = width;
    frame_height = height;
}

static void writeInfo(const char *path)
{
    FILE *f = fopen(path, "w");
    if (!f) return;
    fprintf(f, "clip frames=%d size=%dx%d\n", frames, frame_width, frame_height);
    fclose(f);
}

void endVideo(void)
{
    if (current[0] == '\0') return;
    writeInfo(current);
    current[0] = '\0';
}

void saveVideo(const char *fileName)
{
    if (fileName && fileName[0]) writeInfo(fileName);
}
