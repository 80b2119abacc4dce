// Empty stand-ins for namespaces that the game's code names only in `using` lines (third-party
// libraries it no longer calls, and a few of its own that hold nothing now). C# cannot declare an
// empty namespace that another assembly sees, so each holds one internal placeholder type.
// Left out on purpose, because a namespace of that name would clash with a type of the game:
// Config, Scores, TelbeLia.Scores, TopBarAnimation, Manager; and GALVONEX, which the game fills itself.

namespace com.ootii.Messages
{
    internal static class NamespaceAnchor
    {
    }
}

namespace ZenvaLorProtocol
{
    internal static class NamespaceAnchor
    {
    }
}

namespace Assets.Scripts.UI.Page
{
    internal static class NamespaceAnchor
    {
    }
}

namespace Assets.Scripts.Common.Util
{
    internal static class NamespaceAnchor
    {
    }
}

namespace DG.Tweening
{
    internal static class NamespaceAnchor
    {
    }
}

namespace Facebook.Unity
{
    internal static class NamespaceAnchor
    {
    }
}

namespace Thrift.Protocol
{
    internal static class NamespaceAnchor
    {
    }
}

namespace MidiJack
{
    internal static class NamespaceAnchor
    {
    }
}

namespace UnityEngine.PostProcessing
{
    internal static class NamespaceAnchor
    {
    }
}

namespace boomlagoon.JSON
{
    internal static class NamespaceAnchor
    {
    }
}

namespace exUI
{
    internal static class NamespaceAnchor
    {
    }
}

namespace exSound
{
    internal static class NamespaceAnchor
    {
    }
}

namespace BE
{
    internal static class NamespaceAnchor
    {
    }
}

namespace WaittingData
{
    internal static class NamespaceAnchor
    {
    }
}

namespace StorageTable
{
    internal static class NamespaceAnchor
    {
    }
}

namespace SYVINIXWrapper
{
    internal static class NamespaceAnchor
    {
    }
}

namespace RAD.Encrypt
{
    internal static class NamespaceAnchor
    {
    }
}

namespace PlatformBaseDiff
{
    internal static class NamespaceAnchor
    {
    }
}

namespace Network
{
    internal static class NamespaceAnchor
    {
    }
}

namespace MMTDefine
{
    internal static class NamespaceAnchor
    {
    }
}

namespace Live2DRuntime
{
    internal static class NamespaceAnchor
    {
    }
}

namespace Live2DModel
{
    internal static class NamespaceAnchor
    {
    }
}

namespace GALVONEXLib
{
    internal static class NamespaceAnchor
    {
    }
}

namespace ApplicationMode
{
    internal static class NamespaceAnchor
    {
    }
}

namespace AlleRioCommon
{
    internal static class NamespaceAnchor
    {
    }
}

namespace JDCRegistrationInfoManagerInterface
{
    internal static class NamespaceAnchor
    {
    }
}

namespace JDCRegistrationInfoManagerClient
{
    internal static class NamespaceAnchor
    {
    }
}

namespace JalveVia.Track.JCSong
{
    internal static class NamespaceAnchor
    {
    }
}

namespace JalveVia.Monitor
{
    internal static class NamespaceAnchor
    {
    }
}
