using System;
using System.Globalization;
using System.IO;
using System.Reflection;
using Steamworks;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// The game as the example starts it, in a temporary working directory of its own, every static
/// as in a new process; what the game logs as an exception fails the test.
/// </summary>
public sealed class Game : IDisposable {
	readonly string home = Directory.GetCurrentDirectory();
	readonly string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
	readonly TextWriter console = Console.Error;
	readonly StringWriter errors = new StringWriter();

	public Game() {
		Directory.CreateDirectory(folder);
		Directory.SetCurrentDirectory(folder);
		Console.SetError(errors);
		Start();
	}

	/// <summary>
	/// The next start of the program, in the same working directory.
	/// </summary>
	public void Start() {
		foreach(Assembly assembly in new Assembly[] {typeof(Main).Assembly, typeof(Engine).Assembly, typeof(SteamAPI).Assembly, typeof(Scene).Assembly}) {
			foreach(Type type in assembly.GetTypes()) {
				if(type.ContainsGenericParameters) {
					continue;
				}
				foreach(FieldInfo field in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
					if(!field.IsLiteral) {
						field.SetValue(null, field.FieldType.IsValueType ? Activator.CreateInstance(field.FieldType) : null);
					}
				}
				if(type.TypeInitializer != null) {
					type.TypeInitializer.Invoke(null, null);
				}
			}
		}
		Scene.Build();
		Engine.Step(Program.frameTime);
	}

	public string Do(params string[] commands) {
		StringWriter output = new StringWriter();
		foreach(string command in commands) {
			Program.Run(command, output);
		}
		return output.ToString();
	}

	public void Wait(float seconds) { Do("wait " + Mathf.FloorToInt(seconds / Program.frameTime + 0.5f)); }

	/// <summary>
	/// A new game with the tutorials off.
	/// </summary>
	public void NewGame() { Do("set Toggle 0", "button NewGame"); }

	public void PointAt(Vector3 world) {
		Vector3 p = Camera.main.WorldToScreenPoint(world);
		Do(string.Format(CultureInfo.InvariantCulture, "move {0} {1}", p.x, p.y));
	}

	/// <summary>
	/// An enemy on the horizon, made as Enemies.AddEnemy makes one.
	/// </summary>
	public Enemy Spawn(Hue hue, float health, float armor = 0f, bool isBoss = false, int bossLevel = 1) {
		GameObject enemyObject = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("Ball"));
		enemyObject.transform.parent = Main.enemies.transform;
		Enemy enemy = enemyObject.AddComponent<Enemy>();
		enemy.Prep(hue, health, armor, 2f, isBoss, bossLevel);
		enemy.Render();
		Enemies.enemies.AddLast(enemy);
		return enemy;
	}

	/// <summary>
	/// A comet handed to a zodiac button as a catch hands it, a second ago.
	/// </summary>
	public void Charge(int sign) {
		Comet comet = Comet.AddComet(Spawn(Hue.White, 1f));
		ZodiacPanel.zodiacButtons[sign].comets.AddLast(comet);
		comet.catchTime = Main.gameTime - 1f;
		Do("wait 1");
	}

	public static float Get(Enemy enemy, string field) {
		return (float)typeof(Enemy).GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(enemy);
	}

	public void Dispose() {
		Directory.SetCurrentDirectory(home);
		Directory.Delete(folder, true);
		Console.SetError(console);
		Assert.Equal(string.Empty, errors.ToString());
	}
}
