/*
 * Tests ownership, collection counts and scenario availability against a database built in the
 * test. Field initializers capture MoMDBManager's private _db and _collectionManager before
 * Fresh.Engine resets the engine, and Dispose writes them back after each test. Helpers create
 * models with ScriptableObject.CreateInstance, fill private fields through reflection and pass a
 * fresh MoMDatabase to MoMDBManager.Initialize. The tests then set quantities through
 * UserCollectionManager and read the results back from the collection counts, the products and the
 * scenarios.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Xunit;

// The owned collection and what it makes available: products are built in code and put in a database
// of the test's own, so the shipped database is not needed. The boot's database is put back afterwards.
public class DataRulesTests : IDisposable
{
	/// <summary>
	/// Matches a field of any visibility, whether instance or static.
	/// </summary>
	const BindingFlags kAny = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;

	/// <summary>
	/// Initializers run in declaration order, so both saved values are read before _dir's
	/// initializer calls Fresh.Engine. xUnit creates a new instance for each test, so this capture
	/// and Dispose happen once per test.
	/// </summary>
	readonly object _savedDb = Get(typeof(MoMDBManager), "_db");
	readonly object _savedCounts = Get(typeof(MoMDBManager), "_collectionManager");
	readonly string _dir = Fresh.Engine();

	public void Dispose()
	{
		Set(typeof(MoMDBManager), "_db", _savedDb);
		Set(typeof(MoMDBManager), "_collectionManager", _savedCounts);
		// The collection is reloaded only after both fields are back, so it loads against the
		// restored database.
		UserCollectionManager.LoadUserCollection();
	}

	/// <summary>
	/// Reads only static fields. A name that is not found makes GetField return null, and the
	/// GetValue call then throws NullReferenceException.
	/// </summary>
	static object Get(Type t, string field) { return t.GetField(field, kAny).GetValue(null); }

	/// <summary>
	/// target is either a Type, for a static field, or an object, for an instance field. The walk
	/// goes up the base types with DeclaredOnly because GetField on a derived type does not return
	/// a base class's private fields. If no class in the chain declares the field, it throws
	/// MissingFieldException.
	/// </summary>
	static void Set(object target, string field, object value)
	{
		Type t = target as Type ?? target.GetType();
		for (; t != null; t = t.BaseType)
		{
			FieldInfo f = t.GetField(field, kAny | BindingFlags.DeclaredOnly);
			if (f != null)
			{
				f.SetValue(target is Type ? null : target, value);
				return;
			}
		}
		throw new MissingFieldException(field);
	}

	// Makes these products the boot's database, as the boot does with the shipped one.
	static void UseDatabase(params ProductModel[] products)
	{
		MoMDatabase db = ScriptableObject.CreateInstance<MoMDatabase>();
		Set(db, "_products", products);
		Set(typeof(MoMDBManager), "_db", null);
		MoMDBManager.Initialize(db);
	}

	/// <summary>
	/// Lists start empty, and a monster or item entry is added only when one is passed. The
	/// equivalents always go into _equivalentProductCodes as an array, which is empty rather than
	/// null when none are given. For example, Product("NEW", true, null, 0, null, 0, "", "OLD")
	/// stores the codes "" and "OLD".
	/// </summary>
	static ProductModel Product(string code, bool canToggle, MonsterModel monster = null, int monsters = 0, ItemModel item = null, int items = 0, params string[] equivalents)
	{
		ProductModel p = ScriptableObject.CreateInstance<ProductModel>();
		p.ProductCode = code;
		p.CanToggle = canToggle;
		p.Monsters = new List<MonsterComponentEntry>();
		p.Items = new List<ItemComponentEntry>();
		p.Investigators = new List<InvestigatorModel>();
		if (monster != null)
		{
			p.Monsters.Add(new MonsterComponentEntry { monster = monster, count = monsters });
		}
		if (item != null)
		{
			p.Items.Add(new ItemComponentEntry { item = item, count = items });
		}
		Set(p, "_equivalentProductCodes", equivalents);
		return p;
	}

	static MonsterModel Monster(MonsterTraits traits)
	{
		MonsterModel m = ScriptableObject.CreateInstance<MonsterModel>();
		m.Traits = traits;
		return m;
	}

	[Fact]
	public void CollectionCountsAddAcrossOwnedProductsAndUseAndReleaseMoveThem()
	{
		MonsterModel cultist = Monster(MonsterTraits.Humanoid | MonsterTraits.Caster);
		ItemModel lamp = ScriptableObject.CreateInstance<ItemModel>();
		ProductModel core = Product("CORE", false, cultist, 2, lamp, 1);
		ProductModel box = Product("BOX", true, cultist, 1, lamp, 4);
		ProductModel unowned = Product("NOT", true, Monster(MonsterTraits.Beast), 3);
		UseDatabase(core, box, unowned);
		UserCollectionManager.SetProductQuantity(box, 2);

		AvailableComponentsManager counts = MoMDBManager.CollectionManager;
		counts.Reset();
		// 2 cultists from CORE plus 1 from BOX gives 3, even though BOX's quantity is 2, so
		// quantity does not multiply a product's counts. Lamps are 1 plus 4, giving 5.
		Assert.Equal(3, counts.GetAvailableCount(cultist));
		Assert.Equal(5, counts.GetAvailableCount(lamp));
		Assert.Equal(new[] { cultist }, counts.GetAvailableMonsters());
		// The three calls agree with reading the first argument as traits a monster must have and
		// the second as traits it must not have. Caster without Beast matches the cultist,
		// Humanoid without Caster does not, and no owned monster is a Beast.
		Assert.True(counts.Contains(MonsterTraits.Caster, MonsterTraits.Beast));
		Assert.False(counts.Contains(MonsterTraits.Humanoid, MonsterTraits.Caster));
		Assert.False(counts.Contains(MonsterTraits.Beast, MonsterTraits.None));

		// Use takes one cultist (3 to 2), while UseAll removes all 5 lamps, which leaves no
		// available items.
		counts.Use(cultist);
		counts.UseAll(lamp);
		Assert.Equal(2, counts.GetAvailableCount(cultist));
		Assert.Empty(counts.GetAvailableItems());
		// Three more uses go 2, 1, 0 and then stay at 0, so the count never drops below zero.
		counts.Use(cultist);
		counts.Use(cultist);
		counts.Use(cultist);
		Assert.Equal(0, counts.GetAvailableCount(cultist));
		// With nothing left, even a query with no required or excluded traits finds no match.
		Assert.False(counts.Contains(MonsterTraits.None, MonsterTraits.None));
		// Releasing one makes a cultist available again at index 0.
		counts.Release(cultist);
		Assert.Same(cultist, counts.GetMonster(0, true));
	}

	[Fact]
	public void OwnershipDefaultsToTheBaseGameAndQuantitiesSurviveAReload()
	{
		ProductModel core = Product("CORE", false);
		ProductModel box = Product("BOX", true);
		ProductModel other = Product("OTHER", true);
		UseDatabase(core, box, other);
		// The non-toggleable base game starts at quantity 1, while a toggleable product starts
		// unowned.
		Assert.Equal(1, UserCollectionManager.Quantity(core));
		Assert.False(box.Owned);

		UserCollectionManager.SetProductQuantity(box, 3);
		// Setting the base game to 0 does not stick: after the reload its quantity is 1 again.
		UserCollectionManager.SetProductQuantity(core, 0);
		UserCollectionManager.SetProductQuantity(other, 2);
		// Raising a product to 2 and then back to 0 must leave it unowned once saved and reloaded.
		UserCollectionManager.SetProductQuantity(other, 0);
		UserCollectionManager.SaveUserCollection();

		// Points the host at the same directory so that LoadUserCollection reads back what
		// SaveUserCollection wrote.
		Host.SetDataPath(_dir);
		UserCollectionManager.LoadUserCollection();
		Assert.Equal(3, box.Quantity);
		Assert.Equal(1, core.Quantity);
		Assert.False(other.Owned);
	}

	[Fact]
	public void ScenarioIsAvailableWhenOneVariantNeedsOnlyOwnedOrEquivalentProducts()
	{
		ProductModel owned = Product("OLD", true);
		// NEW lists "" and "OLD" as equivalents, so owning OLD satisfies a requirement for NEW
		// even though NEW itself stays unowned.
		ProductModel reprint = Product("NEW", true, null, 0, null, 0, "", "OLD");
		ProductModel missing = Product("FAR", true);
		UseDatabase(owned, reprint, missing);
		UserCollectionManager.SetProductQuantity(owned, 1);

		Scenario scenario = ScriptableObject.CreateInstance<Scenario>();
		ScenarioVariant far = new ScenarioVariant { SceneName = "Far", RequiredAdditionalProducts = new[] { missing } };
		Set(scenario, "_variants", new[] { far });
		// The only variant needs FAR, which is not owned, so the scenario is unavailable.
		Assert.False(scenario.IsAvailable());

		ScenarioVariant near = new ScenarioVariant { SceneName = "Near", RequiredAdditionalProducts = new[] { reprint, null } };
		// The null variant and the null entry in the required products are both passed over. The
		// scenario becomes available through Near because its one real requirement, NEW, is met
		// through its equivalent OLD.
		Set(scenario, "_variants", new[] { null, far, near });
		Assert.True(scenario.IsAvailable());
		Assert.Same(near, scenario.GetVariantByName("Near"));
		Assert.False(reprint.Owned);
	}
}
