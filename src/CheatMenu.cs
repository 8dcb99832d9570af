/*
 * Lets text fields tune values at runtime: jump force as a multiple of its value at start, the
 * grapple boost multiplier set directly, and the player's number of air jumps. Each field's change
 * listener re-parses the whole text and ignores input that does not parse.
 */
using UnityEngine;
using UnityEngine.UI;

public class CheatMenu : MonoBehaviour
{
	public GrappleGun GrappleGun;
	public FirstPersonCharacter player;
	public InputField InputJumpForce;
	public InputField InputBoost;
	public InputField AirJumps;
	private float startingJump;
	private float startingBoost;
	// Use this for initialization
	void Start ()
    {
		// The jump force is captured once, so typing 2 always gives twice the starting force, not
		// twice the current one.
		startingJump = player.fJumpForce;
		// The text is filled before the listener is added, so this does not run ChangeAirJumps.
		AirJumps.text = player.iMaxAirJumps.ToString();

		InputJumpForce.onValueChanged.AddListener((a)=>
		{
			ChangeJump();
		});

		InputBoost.onValueChanged.AddListener((a) =>
		{
			ChangeBoost();
		});

		AirJumps.onValueChanged.AddListener((a) =>
		{
			ChangeAirJumps();
		});
	}

	public void ChangeJump()
	{
		float x;
		if (float.TryParse(InputJumpForce.text, out x))
		{
			print("change " + x);
			player.fJumpForce = startingJump * x;
		}
	}
	public void ChangeBoost()
	{
		float x;
		if (float.TryParse(InputBoost.text, out x))
		{
			print("change " + x);
			GrappleGun.BoostMultiplier = x;
		}
	}

	public void ChangeAirJumps()
	{
		print("change  String"+ AirJumps.text);
		int x;
		// A partial entry such as "-" fails to parse and leaves the value unchanged.
		if (int.TryParse(AirJumps.text, out x))
		{
			print("change  DoubleJumps"+ x);
			player.iMaxAirJumps = x;
		}
	}
}
