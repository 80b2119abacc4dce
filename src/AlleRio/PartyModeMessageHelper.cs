/*
 * Subclass of MessageHelper that adds nothing; GetInstance returns it in BASIC mode.
 */
using System.Security.AccessControl;
using System.Net.Sockets;
using UnityEngine;
using LitJson;

namespace AlleRio
{
    public class PartyModeMessageHelper : MessageHelper
    {

    }
}
