using System;
using InControl;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class InputTests : IDisposable
	{
		public void Dispose()
		{
			MenuHost.End();
		}

		[Fact]
		public void J06_DevicesAreClaimedPerPlayerAndAnUnpluggedPadQueuesAPause()
		{
			// A co-op game: player 1 on the keyboard, player 2 joined with a pad (as CharacterSelectUI.Join does).
			PlayerHost.Begin();
			GameController.coopOn = true;
			GameController.pauseQueued = false;
			var pad = new UnityInputDevice(new PadProfile());
			InputManager.AttachDevice(pad);
			global::Player p1 = PlayerHost.Spawn(0);
			global::Player p2 = global::Player.Spawn(InputController.ClaimInputDevice(new ChaosInputDevice(pad)));
			p2.AssignPlayerID(1);
			global::Player.UpdateActivePlayers();
			EngineLoop.Step(1);

			// Each device has one owner, with its own scheme and pad family.
			Assert.Null(InputController.ClaimInputDevice());
			Assert.Equal(ChaosInputDevice.InputScheme.Keyboard, p1.inputDevice.inputScheme);
			Assert.Equal(ChaosInputDevice.InputScheme.Gamepad, p2.inputDevice.inputScheme);
			Assert.Equal(ChaosInputDevice.GamePadType.XBox, p2.inputDevice.gamePadType);

			// Logical buttons and the move vector read each player's own device.
			Input.SetKey(KeyCode.JoystickButton0, true);
			Input.SetKey(KeyCode.W, true);
			Input.SetKey(KeyCode.D, true);
			EngineLoop.Step(1);
			Assert.True(p2.inputDevice.GetButtonDown("Confirm"));
			Assert.True(p2.inputDevice.GetButton("Skill1"));
			Assert.False(p1.inputDevice.GetButton("Confirm"));
			Vector2 move = p1.inputDevice.GetMoveVector();
			Assert.Equal(0.7071f, move.x, 3);
			Assert.Equal(0.7071f, move.y, 3);
			Assert.Equal(Vector2.zero, p2.inputDevice.GetMoveVector());
			EngineLoop.Step(1);
			Assert.False(p2.inputDevice.GetButtonDown("Confirm"));
			Input.SetKey(KeyCode.JoystickButton0, false);
			Input.SetKey(KeyCode.W, false);
			Input.SetKey(KeyCode.D, false);
			EngineLoop.Step(1);

			// Unplugging player 2's pad drops its claim and queues a pause; plugging it back hands it over again.
			InputManager.DetachDevice(pad);
			Assert.Null(p2.inputDevice.inputDev);
			Assert.DoesNotContain(p2.inputDevice, InputController.claimedInputDevices);
			Assert.True(GameController.pauseQueued);
			InputManager.AttachDevice(pad);
			Assert.Same(pad, p2.inputDevice.inputDev);
			Assert.Same(PlayerHost.Keyboard, p1.inputDevice.inputDev);

			// Alone, a player's device follows the one last used: a pad button makes player 1 a pad player.
			GameController.coopOn = false;
			Input.SetKey(KeyCode.JoystickButton0, true);
			EngineLoop.Step(1);
			Assert.Same(pad, p1.inputDevice.inputDev);
			Assert.Equal(ChaosInputDevice.InputScheme.Gamepad, p1.inputDevice.inputScheme);
			Input.SetKey(KeyCode.JoystickButton0, false);
		}
	}
}
