using System;
using UnityEngine.InputSystem;

// The class that Unity generates from the game's input asset, in its plainest form
public class InputActions
{
	public NormalActions Normal = new NormalActions();

	public void Enable() => Normal.Enable();
	public void Disable() => Normal.Disable();

	public class NormalActions
	{
		public InputAction Walk = new InputAction("Walk"), Jump = new InputAction("Jump"), Click = new InputAction("Click"),
			RotateObject = new InputAction("RotateObject"), LeaveLobby = new InputAction("LeaveLobby");

		/// <summary>
		/// A new action must be listed here too, or Enable and Disable skip it.
		/// </summary>
		InputAction[] All => new[] { Walk, Jump, Click, RotateObject, LeaveLobby };

		public void Enable() => Array.ForEach(All, action => action.Enable());
		public void Disable() => Array.ForEach(All, action => action.Disable());
	}
}
