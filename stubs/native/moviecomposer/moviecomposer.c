/* Stand-in for the native moviecomposer library (MovieComposer.cs): a plain state holder. It keeps
 * the paths and sources it is given and, once composing has begun, reports progress rising by a
 * tenth per query up to 1; it composes and writes nothing. */
#include <stdio.h>

typedef void (*DebugFunction)(const char *message);

static DebugFunction debug_function;
static int sources;
static int composing;
static float progress;
static char json_path[4096], temp_path[4096], audio_path[4096];

static void logMessage(const char *message)
{
    if (debug_function) debug_function(message);
}

void setDebugFunction(DebugFunction fp) { debug_function = fp; }

void SetJsonPath(const char *path) { snprintf(json_path, sizeof json_path, "%s", path ? path : ""); }

void SetTempPath(const char *path) { snprintf(temp_path, sizeof temp_path, "%s", path ? path : ""); }

void SetAudioPath(const char *path) { snprintf(audio_path, sizeof audio_path, "%s", path ? path : ""); }

void AddSource(const char *path)
{
    if (path && path[0]) sources++;
}

void BeginCompose(void)
{
    char line[256];
    composing = 1;
    progress = 0;
    snprintf(line, sizeof line, "compose %d sources", sources);
    logMessage(line);
    sources = 0;
}

float GetProgress(void)
{
    if (!composing) return progress;
    progress += 0.1f;
    if (progress >= 1)
    {
        progress = 1;
        composing = 0;
        logMessage("compose done");
    }
    return progress;
}
