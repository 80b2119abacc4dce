/*
 * Room selection panel exposing a room ID text field; its join methods and lifecycle hooks are
 * empty.
 */
using UnityEngine;
using AlleRio;
using UnityEngine.UI;

public class RoomSelect : MonoBehaviourPanel
{


    public Text roomId;


    void Awake()
    {
    }

    void Start()
    {
    }

    public void JoinRoom()
    {
    }

    public void QuickJoinRoom()
    {
    }

}
