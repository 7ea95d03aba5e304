using System.Linq;
using FENVIBEX.Common;
using FENVIBEX.MoM;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class I8Scratch
{
	[Fact]
	public void Scratch()
	{
		Fresh.Engine();
		Assert.True(Player.Boot());
		SceneManager.LoadScene("Manor_A");
		Player.Settle();
		GameController.LoadPhase(GamePhase.Investigator);
		GameMap.Tile("TILE_GRAND_HALL").Reveal(true, false);
		System.Console.WriteLine("fall " + UICamera.fallThrough + " revealed " + MoM_MapTileManager.GetRevealedTileCount());
		var d = GameObject.Find("Manor_A/UI Root/CameraDrag").GetComponent<UIDraggableCameraNew>();
		System.Console.WriteLine("drag " + d + " in " + d.InputEnabled + " fwd " + d.GetComponent<UIDragCameraNew>().draggableCamera);
		UICamera.HostDrag(null, new Vector2(-100f, 0f));
		UICamera.HostDrag(null, new Vector2(-100f, 0f));
		System.Console.WriteLine("msg " + MoM_Globals.IsShowingMessage + " puz " + PuzzleViewController.IsVisible + " focus " + CameraController.FocalPoint.position + " cam " + Camera.main.transform.position + " " + Camera.main.transform.forward);
		foreach (var e in Host.Exceptions) System.Console.WriteLine("EXC " + e);
	}
}
