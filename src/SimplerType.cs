// SimplerType: the number of audio spectrum samples to take; the value is the buffer length.
public enum SimplerType
{
    S_64 = 64,
    S_1024 = 1024,
}
