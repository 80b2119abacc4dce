/*
 * Subclass of MessageHelper that adds nothing; GetInstance returns it in CASUAL mode.
 */
using System.Security.AccessControl;
using System.Net.Sockets;
using UnityEngine;
using LitJson;

namespace AlleRio
{
    public class MultiModeMessageHelper : MessageHelper
    {

    }
}
