/* Stand-in for the native motion-scoring library "jdScoring" (GALVONEXScoringWrapper's DllImports).
 * One global session: init() clears it, loadClassifier() gives a move its target, loadMove() adds a
 * move (start and duration in ms of song time), addSample() takes one accelerometer sample (song time
 * in seconds, x, y, z in g). Each sample inside a move's window adds the change of acceleration since
 * the previous sample to that move's motion; when a sample reaches a move's end, the move is rated by
 * its mean motion per sample against its target: >= target PERFECT (YEAH on a gold move), >= 2/3 GOOD,
 * >= 1/3 OK, else MISS (also when it got no sample). A rated move earns its share of 10000 points
 * (gold moves count double) times 1, 1, 2/3, 1/3 or 0; addSample() returns true when it rated a move,
 * and getLastScore() gives the running total, the rating and the 0-based number of the last one.
 * A classifier is the move's target as text (e.g. "0.15"), in g per sample; without one it is 0.1. */
#include <stdlib.h>
#include <string.h>
#include <math.h>

enum { MISS = 0, OK = 1, GOOD = 2, PERFECT = 3, YEAH = 4 };
#define MAX_SCORE 10000.0f
#define DEFAULT_TARGET 0.1f
#define NAME_LEN 64

typedef struct { float totalScore; int rating; int moveNum; } ScoreResult;

typedef struct
{
    char name[NAME_LEN];
    int start, duration, gold, rated, samples;
    float motion;
} Move;

typedef struct { char name[NAME_LEN]; float target; } Classifier;

static Move *moves;
static int moveCount, moveCap;
static Classifier *classifiers;
static int classifierCount, classifierCap;
static ScoreResult last;
static float total, prevX, prevY, prevZ;
static int hasPrev;

static void *grow(void *p, int *cap, int need, size_t size)
{
    if (need <= *cap) return p;
    *cap = *cap ? *cap * 2 : 16;
    if (*cap < need) *cap = need;
    return realloc(p, (size_t)*cap * size);
}

static void reset(void)
{
    free(moves);
    free(classifiers);
    moves = NULL;
    classifiers = NULL;
    moveCount = moveCap = classifierCount = classifierCap = 0;
    total = 0.0f;
    hasPrev = 0;
    last.totalScore = 0.0f;
    last.rating = MISS;
    last.moveNum = -1;
}

void init(void) { reset(); }

int endScore(void)
{
    reset();
    return 1;
}

int loadClassifier(const char *moveName, const unsigned char *source, int sourceLength)
{
    char text[64], *end;
    int n = sourceLength < (int)sizeof(text) - 1 ? sourceLength : (int)sizeof(text) - 1;
    float target;
    if (moveName == NULL || source == NULL || n <= 0) return 0;
    memcpy(text, source, (size_t)n);
    text[n] = '\0';
    target = strtof(text, &end);
    if (end == text || !(target > 0.0f)) return 0;
    classifiers = grow(classifiers, &classifierCap, classifierCount + 1, sizeof(Classifier));
    strncpy(classifiers[classifierCount].name, moveName, NAME_LEN - 1);
    classifiers[classifierCount].name[NAME_LEN - 1] = '\0';
    classifiers[classifierCount].target = target;
    classifierCount++;
    return 1;
}

int loadMove(const char *moveName, int start, int duration, int isGold, int isLastOne)
{
    Move *m;
    (void)isLastOne;
    if (moveName == NULL || duration <= 0) return 0;
    moves = grow(moves, &moveCap, moveCount + 1, sizeof(Move));
    m = &moves[moveCount++];
    memset(m, 0, sizeof(*m));
    strncpy(m->name, moveName, NAME_LEN - 1);
    m->start = start;
    m->duration = duration;
    m->gold = isGold != 0;
    return 1;
}

static float targetOf(const char *name)
{
    int i;
    for (i = classifierCount - 1; i >= 0; i--)
        if (strcmp(classifiers[i].name, name) == 0) return classifiers[i].target;
    return DEFAULT_TARGET;
}

static int rate(const Move *m)
{
    float target = targetOf(m->name), mean;
    if (m->samples == 0) return MISS;
    mean = m->motion / (float)m->samples;
    if (mean >= target) return m->gold ? YEAH : PERFECT;
    if (mean >= target * 2.0f / 3.0f) return GOOD;
    if (mean >= target / 3.0f) return OK;
    return MISS;
}

static float points(const Move *m, int rating)
{
    static const float factor[] = { 0.0f, 1.0f / 3.0f, 2.0f / 3.0f, 1.0f, 1.0f };
    float weights = 0.0f;
    int i;
    for (i = 0; i < moveCount; i++) weights += moves[i].gold ? 2.0f : 1.0f;
    return MAX_SCORE * (m->gold ? 2.0f : 1.0f) / weights * factor[rating];
}

int addSample(float t, float x, float y, float z)
{
    float ms = t * 1000.0f, change = 0.0f;
    int i, ratedOne = 0;
    if (hasPrev) change = fabsf(x - prevX) + fabsf(y - prevY) + fabsf(z - prevZ);
    prevX = x;
    prevY = y;
    prevZ = z;
    hasPrev = 1;
    for (i = 0; i < moveCount; i++)
    {
        Move *m = &moves[i];
        if (m->rated || ms < (float)m->start) continue;
        if (ms < (float)(m->start + m->duration))
        {
            m->motion += change;
            m->samples++;
            continue;
        }
        m->rated = 1;
        last.rating = rate(m);
        total += points(m, last.rating);
        last.totalScore = total;
        last.moveNum = i;
        ratedOne = 1;
    }
    return ratedOne;
}

ScoreResult getLastScore(void) { return last; }
