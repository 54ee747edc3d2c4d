/*
 * Plays the "PlayerRoom" background music after the base NPC exit handling.
 */
using UnityEngine;

public class PlayerRoomTutorialNpc : Npc
{
    public override void Exiting()
    {
        base.Exiting();
        SoundManager.PlayBGM("PlayerRoom");
    }
}
