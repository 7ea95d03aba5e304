using System;
using System.Linq;
using FENVIBEX.Common;
using FENVIBEX.MoM;
using HutongGames.PlayMaker;
using UnityEngine;
using Xunit;

// The rules the game's UI classes carry: localized packets, the message popup, the message log and the side menus.
public class UiClassTests : IDisposable
{
	const string kWords = "KEY,English,French\n"
		+ "T_FOUND,\"Found {0} x {1}\",\"Trouvé {0} x {1}\"\n"
		+ "T_LAMP,a lamp,une lampe\n"
		+ "T_DOOR,A door,Une porte\n"
		+ "T_RUN,Run,Fuir\n"
		+ "T_FIGHT,Fight,Combattre\n"
		+ "T_HIDE,Hide,Se cacher\n";

	public UiClassTests()
	{
		Fresh.Engine();
		Localization.LoadCSV(new TextAsset(kWords), true);
		Localization.language = "English";
	}

	public void Dispose()
	{
		Localization.language = "English";
		MasterMessageCache.CloseLogStream();
		MoM_MonsterMenuViewManager.IsLocked = false;
	}

	// "Found {0} x {1}": a variable plus one, then another key.
	static MoM_LocalizationPacket FoundLamp()
	{
		MoM_LocalizationPacket packet = new MoM_LocalizationPacket("T_FOUND", LocalizationFilterType.Variable_Int);
		packet.Inserts[0].VariableInt = new FsmInt(2);
		packet.Inserts[0].Delta = 1;
		packet.Inserts[1].Filter = LocalizationFilterType.SpecificLocalizationKey;
		packet.Inserts[1].SpecificLocalizationKey = new LocalizationPacket("T_LAMP");
		return packet;
	}

	[Fact]
	public void LocalizationPacketResolvesItsKeyAndInsertsInTheChosenLanguage()
	{
		MoM_LocalizationPacket packet = FoundLamp();
		Localization.language = MenuOptions.GetNGUILanguageForCode("fr");
		Assert.Equal("Trouvé 3 x une lampe", packet.ResolveLocalization());
		Assert.Equal(2, packet.UniqueArgCount);
		Assert.Equal("Une porte", new MoM_LocalizationPacket("T_DOOR", LocalizationFilterType.RandomInvestigator).ResolveLocalization());
	}

	// What the labels under a widget show (the scene kit may give a localized text its label on a child).
	static string Text(Component c)
	{
		return string.Concat(c.GetComponentsInChildren<UILabel>(true).Select(l => l.text));
	}

	[Fact]
	public void MessagePopupAnswersWithTheChoiceMadeAndDropsTheLastMessagesCallback()
	{
		MessageViewManager manager = SceneKit.Make<MessageViewManager>(null, "Messages");
		MoM_MessagePopup popup = SceneKit.Make<MoM_MessagePopup>(manager.gameObject, "Popup");
		SceneKit.FillAll();
		Host.RunFrames(1);
		Assert.False(MessageViewManager.IsVisible);
		PopupPlacement centre = new PopupPlacement(false, PopupPlacement.PopupCenterOn.Center, Vector3.zero);

		bool? decision = null;
		MessageViewManager.ShowConfirmCancel(new LocalizationPacket("T_DOOR"), null, new PopupStyle(), centre, d => decision = d);
		Assert.True(MessageViewManager.IsVisible);
		Assert.Equal("A door", Text(popup.LabelMessage));
		UICamera.HostClick(popup.ButtonCancel.gameObject);
		Assert.False(decision);

		MessageChoiceItem run = new MessageChoiceItem { Localization = new LocalizationPacket("T_RUN") };
		MessageChoiceItem fight = new MessageChoiceItemWithFlag { Localization = new LocalizationPacket("T_FIGHT"), Flag = new FsmBool(false) };
		MessageChoiceItem hide = new MessageChoiceItemWithFlag { Localization = new LocalizationPacket("T_HIDE"), Flag = new FsmBool(true) };
		MessageChoiceItem chosen = run;
		MessageViewManager.ShowMultipleChoiceMessage(new LocalizationPacket("T_DOOR"), new PopupStyle(), centre, new[] { run, fight, hide }, null, c => chosen = c);
		GameViewButton[] buttons = popup.ChoiceTable.GetComponentsInChildren<GameViewButton>();
		Assert.Equal(new[] { "Run", "Hide" }, buttons.Select(Text));
		Assert.False(popup.ButtonCancel.gameObject.activeSelf);
		popup.OnConfirm();
		popup.OnCancel();
		Assert.Same(run, chosen);
		Assert.False(decision);
		UICamera.HostClick(buttons[1].gameObject);
		Assert.Same(hide, chosen);
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void MessageLogIsWrittenReadBackContinuedAndRetranslated()
	{
		string path = MasterMessageCache.kFilePath;
		MasterMessageCache.CloseLogStream();
		MasterMessageCache.OpenLogStream(path, false);
		MoM_LocalizationPacket packet = FoundLamp();
		packet.ResolveLocalization();
		MoM_MasterMessageCache.AddMessage(2, packet);
		MoM_MasterMessageCache.AddMessage(3, "T_DOOR");
		MasterMessageCache.CloseLogStream();
		Assert.Empty(MasterMessageCache.GetMessages(3));

		// A saved game's log is read back, then continued.
		MasterMessageCache.Load(path);
		MasterMessageCache.OpenLogStream(path, true);
		MoM_MasterMessageCache.AddMessage(3, "T_RUN");
		MasterMessageCache.CloseLogStream();
		MasterMessageCache.Load(path);
		Assert.Equal("Found 3 x a lamp", MasterMessageCache.GetMessages(2).Single().Message);
		Assert.Equal(new[] { "A door", "Run" }, MasterMessageCache.GetMessages(3).Select(m => m.Message));

		Localization.language = "French";
		MasterMessageCache.Reload(path);
		Assert.Equal("Trouvé 3 x une lampe", MasterMessageCache.GetMessages(2).Single().Message);
		Assert.Equal(new[] { "Une porte", "Fuir" }, MasterMessageCache.GetMessages(3).Select(m => m.Message));
	}

	static MoM_NodeMonster Monster(string name)
	{
		GameObject go = new GameObject(name);
		go.SetActive(false);
		return go.AddComponent<MoM_NodeMonster>();
	}

	[Fact]
	public void MonsterMenuAddsRemovesAndSelectsMiniViewsUnlessLocked()
	{
		MoM_MonsterMenuViewManager menu = SceneKit.Make<MoM_MonsterMenuViewManager>(null, "MonsterMenu");
		SceneKit.Set(menu, "_miniViewPrefab", SceneKit.Prefab<MoM_MonsterMiniView>("MiniView").gameObject);
		SceneKit.FillAll();
		Host.RunFrames(1);
		MoM_NodeMonster ghoul = Monster("Ghoul");
		MoM_NodeMonster cultist = Monster("Cultist");
		menu.CreateMonsterView(ghoul);
		menu.CreateMonsterView(cultist);
		MoM_MonsterMiniView[] views = menu.GetComponentsInChildren<MoM_MonsterMiniView>();
		Assert.Equal(new[] { ghoul, cultist }, views.Select(v => v.Model));

		views[0].OnMiniViewButtonClicked();
		Assert.True(MoM_MonsterMenuViewManager.IsItemSelected);
		menu.RemoveMonsterView(ghoul);
		menu.RemoveMonsterView(ghoul);
		Host.RunFrames(1);
		Assert.False(MoM_MonsterMenuViewManager.IsItemSelected);
		Assert.Equal(new[] { cultist }, menu.GetComponentsInChildren<MoM_MonsterMiniView>().Select(v => v.Model));

		MoM_MonsterMenuViewManager.IsLocked = true;
		views[1].OnMiniViewButtonClicked();
		Assert.False(MoM_MonsterMenuViewManager.IsItemSelected);
		MoM_MonsterMenuViewManager.IsLocked = false;
		views[1].OnMiniViewButtonClicked();
		Assert.True(MoM_MonsterMenuViewManager.IsItemSelected);
		Assert.Empty(Host.Exceptions);
	}
}
