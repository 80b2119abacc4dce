// The threading and range-coder helpers called directly (nothing in the game calls them yet):
//   dotnet run examples/ThreadsAndRangeCoder.cs
#:project ../src/Game.csproj
using System;
using System.Collections;
using System.IO;
using System.Threading;
using SevenZip.Compression.RangeCoder;
using UnityThreading;

Dispatcher main = new Dispatcher();   // this thread's dispatcher, as UnityThreadHelper keeps for Unity's main thread

// ActionThread: runs once on a worker thread and posts its result back to the main thread.
new ActionThread(t => { int sum = 0; for (int i = 1; i <= 100; i++) sum += i; main.Dispatch(() => Console.WriteLine("ActionThread sum 1..100 = " + sum)); });

// EnumeratableActionThread: the worker steps through the enumerator it is given.
IEnumerator Steps(ThreadBase t) { for (int i = 1; i <= 3; i++) { int step = i; main.Dispatch(() => Console.WriteLine("step " + step)); yield return null; } }
new EnumeratableActionThread(Steps);

// TickThread: runs every 10 ms until its exit event is set.
int ticks = 0;
TickThread tick = new TickThread(() => Interlocked.Increment(ref ticks), 10);
Thread.Sleep(200);
tick.Exit();
Thread.Sleep(100);
main.ProcessTasks();
Console.WriteLine("TickThread ticked: " + (ticks > 0) + ", stopped on its exit event: " + tick.HasStopped);

// Range coder: "Hi" packed by an LZMA encoder (python3 -c 'import lzma; print(lzma.compress(b"Hi", format=lzma.FORMAT_ALONE)[13:].hex())').
// Each first literal is an "is match" bit (0) followed by an 8-bit tree of fresh probabilities.
Decoder decoder = new Decoder();
decoder.Init(new MemoryStream(Convert.FromHexString("00241a5cfffffffff0000000")));
string text = "";
for (int n = 0; n < 2; n++)
{
    BitDecoder isMatch = new BitDecoder();
    isMatch.Init();
    BitTreeDecoder literal = new BitTreeDecoder(8);
    literal.Init();
    uint bit = isMatch.Decode(decoder);
    text += (char)literal.Decode(decoder);
    Console.WriteLine("is-match bit " + bit + ", literal " + (int)text[n] + " '" + text[n] + "'");
}
Console.WriteLine("decoded \"" + text + "\"");
