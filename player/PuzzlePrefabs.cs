// The puzzle prefabs that the scenario scene's PuzzleViewController holds (views, managers, pieces),
// built in code in the shortest form: the game's components, the references their code needs, the
// buttons wired to the views' handlers, and the rest filled as SceneKit fills a scene.
using System.Collections.Generic;
using FENVIBEX.MoM;
using UnityEngine;

public static class PuzzlePrefabs
{
	// Distance between grid cells (UI units).
	const float kCell = 100f;

	public static void Wire(PuzzleViewController controller)
	{
		// Each builder returns the root object of one puzzle view, and that object becomes the
		// controller's prefab for the puzzle kind.
		controller.LockPuzzlePrefab = Lock();
		controller.PicturePuzzlePrefab = Picture();
		controller.TowerPuzzlePrefab = Tower();
		controller.PipePuzzlePrefab = Pipe();
		controller.RotatePuzzlePrefab = Rotate();
		controller.CodePuzzlePrefab = Code();
	}

	// A view prefab with its close button (and the other buttons named by their handlers).
	static T View<T>(string name, params string[] handlers) where T : PuzzleViewBase
	{
		T view = Host.NewPrefab(name).AddComponent<T>();
		// Every view gets "ButtonHide" wired to Hide first. Each extra handler then gets a button
		// named "Button" plus the handler, such as "ButtonOnRotateLeftClicked".
		Button(view.gameObject, view, "Hide");
		foreach (string handler in handlers)
		{
			Button(view.gameObject, view, handler);
		}
		return view;
	}

	static void Button(GameObject parent, MonoBehaviour target, string handler)
	{
		// The handler is bound by name, so the target's class must have a method with exactly this
		// name.
		SceneKit.Button(parent, "Button" + handler, target, handler);
	}

	// A piece at a grid cell (column right, row down) that the finger can hit.
	static T Piece<T>(GameObject parent, string name, int column, int row) where T : Component
	{
		GameObject go = SceneKit.Child(parent, name);
		// Columns go right and rows go down as negative y. Column 2, row 1 lands at (200, -100,
		// 0).
		go.transform.localPosition = new Vector3(column * kCell, -row * kCell, 0f);
		go.AddComponent<BoxCollider>();
		return go.AddComponent<T>();
	}

	// A tween the code plays itself; when it finishes it tells the piece (if any) through DoneTweening.
	static T Tween<T>(GameObject go, MonoBehaviour piece) where T : UITweener
	{
		T tween = go.AddComponent<T>();
		// Disabled so the tween does not play on its own when the prefab is made. The puzzle code
		// starts it.
		tween.enabled = false;
		if (piece != null)
		{
			// DoneTweening is bound by name, so the piece type must have that method. With a null
			// piece, the tween finishes silently.
			tween.onFinished.Add(new EventDelegate(piece, "DoneTweening"));
		}
		return tween;
	}

	static GameObject Lock()
	{
		LockPuzzleView view = View<LockPuzzleView>("LockPuzzle");
		LockPuzzleManager manager = SceneKit.Child(view.gameObject, "LockPuzzle").AddComponent<LockPuzzleManager>();
		view.LockPuzzle = manager;
		manager.xSpaceValue = kCell;
		manager.ySpaceValue = kCell;
		manager.SocketPrefab = Host.NewPrefab("Socket");
		manager.SocketPrefab.AddComponent<LockPuzzleSocket>();
		manager.SocketGridParent = SceneKit.Child(manager.gameObject, "Sockets");
		manager.PuzzlePieceParent = SceneKit.Child(manager.gameObject, "Pieces");
		// The goal socket lies just past the grid's last column on the goal row.
		manager.GoalSocket = SceneKit.Child(manager.SocketGridParent, "GoalSocket").AddComponent<LockPuzzleSocket>();
		// With kCell at 100, the goal socket sits at (600, 300, 0) inside the socket grid.
		manager.GoalSocket.transform.localPosition = new Vector3(6 * kCell, 3 * kCell, 0f);
		manager.PuzzlePiece_Size2 = LockPiece("PuzzlePiece_Size2");
		manager.PuzzlePiece_Size3 = LockPiece("PuzzlePiece_Size3");
		SceneKit.Fill(manager, 1);
		SceneKit.Fill(view, 1);
		return view.gameObject;
	}

	static GameObject LockPiece(string name)
	{
		GameObject go = Host.NewPrefab(name);
		go.AddComponent<BoxCollider>();
		LockPuzzlePiece piece = go.AddComponent<LockPuzzlePiece>();
		piece.PuzzleSprite = go.AddComponent<UISprite>();
		// Lock pieces pass no piece to Tween, so their movement tween reports to nobody when it
		// finishes.
		piece.TweenPos = Tween<TweenPosition>(go, null);
		return go;
	}

	static GameObject Picture()
	{
		PicturePuzzleView view = View<PicturePuzzleView>("PicturePuzzle");
		view.PicturePuzzle3x3Prefab = PictureGrid("PicturePuzzle3x3", 3, 3);
		view.PicturePuzzle3x2Prefab = PictureGrid("PicturePuzzle3x2", 3, 2);
		view.PicturePuzzle4x2Prefab = PictureGrid("PicturePuzzle4x2", 4, 2);
		SceneKit.Fill(view, 1);
		return view.gameObject;
	}

	// The tiles in PuzzlePieces' order are the picture's solved order, row by row.
	static GameObject PictureGrid(string name, int columns, int rows)
	{
		PicturePuzzleManager manager = Host.NewPrefab(name).AddComponent<PicturePuzzleManager>();
		manager.PuzzleMatOpaque = new Material();
		manager.PuzzleMatTransparent = new Material();
		manager.PuzzlePieces = new List<PicturePuzzlePiece>();
		// Tiles are laid out row by row. In the 3x2 grid, tile 4 goes to column 4 % 3 = 1 and row
		// 4 / 3 = 1, which is (100, -100, 0).
		for (int i = 0; i < columns * rows; i++)
		{
			PicturePuzzlePiece piece = Piece<PicturePuzzlePiece>(manager.gameObject, "Piece" + i, i % columns, i / columns);
			piece.gameObject.AddComponent<UIWidget>();
			piece.TileMesh = piece.gameObject.AddComponent<MeshRenderer>();
			// The position tween reports to the tile itself through DoneTweening.
			piece.TweenPos = Tween<TweenPosition>(piece.gameObject, piece);
			manager.PuzzlePieces.Add(piece);
		}
		SceneKit.Fill(manager, 2);
		return manager.gameObject;
	}

	static GameObject Tower()
	{
		TowerPuzzleView view = View<TowerPuzzleView>("TowerPuzzle");
		view.Zones = new TowerPuzzleZone[3];
		for (int i = 0; i < 3; i++)
		{
			// The three zones share row 0 and sit three cells apart: zone i is at column 3i, so x
			// is 0, 300 and 600.
			TowerPuzzleZone zone = Piece<TowerPuzzleZone>(view.gameObject, "Zone" + i, 3 * i, 0);
			zone.BottomPieceLocation = SceneKit.Child(zone.gameObject, "Bottom").transform;
			SceneKit.Fill(zone, 2);
			view.Zones[i] = zone;
		}
		view.TowerPrefab_4Height = TowerPieces("TowerPuzzle4", 4);
		view.TowerPrefab_5Height = TowerPieces("TowerPuzzle5", 5);
		view.TowerPrefab_6Height = TowerPieces("TowerPuzzle6", 6);
		SceneKit.Fill(view, 1);
		return view.gameObject;
	}

	static GameObject TowerPieces(string name, int height)
	{
		TowerPuzzleManager manager = Host.NewPrefab(name).AddComponent<TowerPuzzleManager>();
		manager.PuzzleMatOpaque = new Material();
		manager.PuzzleMatTransparent = new Material();
		manager.PuzzlePieces = new List<TowerPuzzlePiece>();
		for (int i = 0; i < height; i++)
		{
			// Pieces stack down column 0, with piece i at y = -100 * i. In the 6-high tower, piece
			// 5 is at (0, -500, 0).
			TowerPuzzlePiece piece = Piece<TowerPuzzlePiece>(manager.gameObject, "Piece" + i, 0, i);
			// A piece's number always equals its index in PuzzlePieces.
			piece.TowerPieceNum = i;
			piece.gameObject.AddComponent<UIWidget>();
			// This reuses the BoxCollider that Piece already added rather than adding a second
			// one.
			piece.PuzzlePieceCollider = piece.GetComponent<BoxCollider>();
			piece.TileMesh = piece.gameObject.AddComponent<MeshRenderer>();
			// Tower pieces get no DoneTweening callback.
			piece.TweenPos = Tween<TweenPosition>(piece.gameObject, null);
			manager.PuzzlePieces.Add(piece);
		}
		return manager.gameObject;
	}

	static GameObject Pipe()
	{
		PipePuzzleView view = View<PipePuzzleView>("PipePuzzle", "OnRotateLeftClicked", "OnRotateRightClicked");
		PipePuzzleManager manager = Host.NewPrefab("PipePuzzleGrid").AddComponent<PipePuzzleManager>();
		manager.PuzzlePieces = new List<PipePuzzlePiece>();
		for (int i = 0; i < 9; i++)
		{
			// The nine pieces form a 3x3 grid. Piece 5 is at column 2, row 1, which is (200, -100,
			// 0).
			PipePuzzlePiece piece = Piece<PipePuzzlePiece>(manager.gameObject, "Piece" + i, i % 3, i / 3);
			piece.gameObject.AddComponent<UIWidget>();
			piece.TweenPos = Tween<TweenPosition>(piece.gameObject, piece);
			GameObject tile = SceneKit.Child(piece.gameObject, "Tile");
			piece.TileSprite = tile.AddComponent<UISprite>();
			// The rotation tween sits on the "Tile" child, so only the sprite turns while the
			// piece's position and collider stay put. Both of the piece's tweens call its
			// DoneTweening when they finish.
			piece.TweenRot = Tween<TweenRotation>(tile, piece);
			manager.PuzzlePieces.Add(piece);
		}
		SceneKit.Fill(manager, 2);
		view.PipePuzzlePrefab = manager.gameObject;
		SceneKit.Fill(view, 1);
		return view.gameObject;
	}

	static GameObject Rotate()
	{
		RotatePuzzleView view = View<RotatePuzzleView>("RotatePuzzle", "OnRotateLeftClicked", "OnRotateRightClicked");
		RotatePuzzleManager manager = Host.NewPrefab("RotatePuzzleDials").AddComponent<RotatePuzzleManager>();
		manager.PuzzleDials = new List<RotatePuzzleDial>();
		// Dial 0 is the solution at the centre, then the inner, middle and outer rings.
		for (int i = 0; i < 4; i++)
		{
			// All four dials sit at cell (0, 0), one over another.
			RotatePuzzleDial dial = Piece<RotatePuzzleDial>(manager.gameObject, "Dial" + i, 0, 0);
			// The "isCenterDial" field is set by name and is true only for dial 0.
			SceneKit.Set(dial, "isCenterDial", i == 0);
			GameObject texture = SceneKit.Child(dial.gameObject, "DialTexture");
			dial.DialTexture = texture.AddComponent<UITexture>();
			// Rotation runs on the texture child and movement on the dial itself. Both report to
			// the dial.
			dial.TweenRot = Tween<TweenRotation>(texture, dial);
			dial.TweenPos = Tween<TweenPosition>(dial.gameObject, dial);
			dial.Symbols = new UISprite[6];
			for (int s = 0; s < 6; s++)
			{
				// The six symbols are children of the texture, so they turn with it.
				dial.Symbols[s] = SceneKit.Child(texture, "Symbol" + s).AddComponent<UISprite>();
			}
			manager.PuzzleDials.Add(dial);
		}
		SceneKit.Fill(manager, 2);
		view.RotatePuzzlePrefab = manager.gameObject;
		SceneKit.Fill(view, 1);
		return view.gameObject;
	}

	static GameObject Code()
	{
		CodePuzzleView view = View<CodePuzzleView>("CodePuzzle");
		CodePuzzleManager manager = SceneKit.Child(view.gameObject, "CodePuzzle").AddComponent<CodePuzzleManager>();
		view.CodePuzzle = manager;
		CodePuzzleCodePieceManager pieces = SceneKit.Child(manager.gameObject, "CodePieces").AddComponent<CodePuzzleCodePieceManager>();
		CodePuzzleGuessSocketManager sockets = SceneKit.Child(manager.gameObject, "GuessSockets").AddComponent<CodePuzzleGuessSocketManager>();
		// The three managers are linked both ways. The piece and socket managers know each other,
		// and the socket manager also knows the puzzle manager.
		manager.CodePieceManager = pieces;
		manager.GuessSocketManager = sockets;
		pieces.SocketManager = sockets;
		sockets.CodePieceManager = pieces;
		sockets.CodePuzzleManager = manager;
		// The guess button lives on the socket manager and calls its AttemptGuess.
		Button(sockets.gameObject, sockets, "AttemptGuess");

		// A symbol: the block sprite on the piece itself.
		GameObject piecePrefab = Host.NewPrefab("CodePiece");
		piecePrefab.AddComponent<BoxCollider>();
		piecePrefab.AddComponent<CodePuzzleCodePiece>().SpriteNumberBlock = piecePrefab.AddComponent<UISprite>();
		pieces.CodePiecePrefab = piecePrefab;
		sockets.GuessSocketPrefab = Host.NewPrefab("GuessSocket");
		sockets.GuessSocketPrefab.AddComponent<BoxCollider>();
		sockets.GuessSocketPrefab.AddComponent<CodePuzzleGuessSocket>();

		// One row of the history: the guessed symbols and an indicator sprite per exact or close match.
		CodePuzzleGuessAttempt attempt = Host.NewPrefab("GuessAttempt").AddComponent<CodePuzzleGuessAttempt>();
		// The same code piece prefab serves both as the symbol to place and as the symbol shown in
		// each history row.
		attempt.GuessPiecePrefab = piecePrefab;
		attempt.ResultIndicatorPrefab = Host.NewPrefab("ResultIndicator");
		attempt.ResultIndicatorPrefab.AddComponent<UISprite>();
		SceneKit.Fill(attempt, 2);
		manager.GuessAttemptPrefab = attempt.gameObject;

		// Filling runs only after every reference above is set, going from the inner managers out
		// to the view.
		SceneKit.Fill(pieces, 2);
		SceneKit.Fill(sockets, 2);
		SceneKit.Fill(manager, 1);
		SceneKit.Fill(view, 1);
		return view.gameObject;
	}
}
