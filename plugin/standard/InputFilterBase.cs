/*
 * Turns a reading into a key automaton built from spellings for each position, and renders the
 * typed text plus the remaining text from it. InitKeyMap must run after KeyMaps is set: it fills
 * the character-to-code and code-to-character tables. Build uses those tables to drop spellings
 * that cannot be typed, and FromAutomaton uses them to show keys. Each state stands for a list of
 * (reading position, letters typed toward a spelling) pairs, and Node gives every distinct list
 * one InputAutomaton.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using com.garvilin.WeatherTyping.plugin.helper;
using com.garvilin.WeatherTyping.plugin.input;

namespace com.garvilin.WeatherTyping.plugin.standard
{
	/// <summary>
	/// 標準の入力フィルタの共通部分。読みの各位置の綴り（打つ文字の列）から、キーマップの
	/// キーを辺にしたオートマトンを作る。同じ位置に綴りがいくつかあれば、どれでも打てる
	/// </summary>
	public abstract class InputFilterBase : PluginBase, IInputFilter
	{
		/// <summary>
		/// 読みの位置 から Next までを打つ綴り。Flags はこの綴りを優先させるオプション
		/// </summary>
		protected class Spelling
		{
			public Spelling(string keys, long flags, int next)
			{
				Keys = keys;
				Flags = flags;
				Next = next;
			}

			public string Keys { get; private set; }
			public long Flags { get; private set; }
			public int Next { get; private set; }
		}

		private readonly int _options;
		private readonly Dictionary<char, int> _codes = new Dictionary<char, int>();
		private readonly Dictionary<int, char> _chars = new Dictionary<int, char>();

		/// <param name="options">オプションの数</param>
		/// <param name="keyboards">対応するキーボードの名前（先頭が既定）</param>
		protected InputFilterBase(string name, int version, int options, params string[] keyboards)
			: base(name, version)
		{
			_options = options;
			// Every supported keyboard gets this plugin's Author and version 1. The only mode is
			// 0, so InitKeyMap reads KeyMaps[0].
			SupportedKeyboard = keyboards.Select(x => new InputKeyboard() { Author = Author, Name = x, Version = 1 }).ToList();
			SupportedMode = new List<int>() { 0 };
		}

		public List<InputKeyboard> SupportedKeyboard { get; private set; }

		public List<int> SupportedMode { get; private set; }

		public List<List<KeyMap>> KeyMaps { get; set; }

		public IInputCustom CreateInputCustom()
		{
			return new InputCustom(_options);
		}

		/// <summary>
		/// 既定の面のキーマップから、文字 ⇔ キーコードの表を作る
		/// </summary>
		public void InitKeyMap()
		{
			_codes.Clear();
			_chars.Clear();
			foreach (var map in KeyMaps[SupportedMode[0]])
			{
				var keys = KeyCodeHelper.SplitKeys(map.PhysicalKey);
				// A chord of several keys cannot be a single edge, so only single-key entries
				// enter the tables.
				if (keys.Count != 1)
				{
					continue;
				}
				var c = (char)map.VirtualKey;
				// The first entry wins in both directions: a character typed by two keys uses the
				// earlier key, and a key listed twice shows the earlier character.
				if (!_codes.ContainsKey(c))
				{
					_codes[c] = (int)keys[0];
				}
				if (!_chars.ContainsKey((int)keys[0]))
				{
					_chars[(int)keys[0]] = c;
				}
			}
		}

		public abstract InputAutomaton ToAutomaton(string hira, InputKeyboard kb);

		public string FromAutomaton(InputAutomaton root, InputAutomaton current, IInputCustom custom, ref int pos, ref int nextKey)
		{
			// 入力済み：入力で来た経路をさかのぼる
			var display = new StringBuilder();
			// The walk stops at root or at a state with no back-link, as every state has after
			// Clear. Keys absent from _chars add nothing, so pos counts displayed characters.
			for (var node = current; node != root && node.Previous != null; node = node.Previous)
			{
				display.Insert(0, Display(node.PreviousKey));
			}
			pos = display.Length;

			// 残り：優先する辺をたどる
			for (var node = current; !node.IsAccept(); )
			{
				// When current accepts, the loop never runs and nextKey keeps its incoming value.
				var key = Preferred(node, custom);
				if (node == current)
				{
					nextKey = key;
				}
				display.Append(Display(key));
				node = node.GetConnect()[key].Next;
			}
			return display.ToString();
		}

		/// <summary>
		/// 優先する辺：オプションに合う最後の辺、なければ最初の辺（InputMethod.CountAutomaton と同じ）
		/// </summary>
		private static int Preferred(InputAutomaton node, IInputCustom custom)
		{
			// With the shi option set, the root for し has edges s (flags 1) and c (0), so s wins,
			// then h beats i, giving shi. With no options, the first edges s and i give si.
			int? key = null;
			foreach (var connect in node.GetConnect())
			{
				if (custom != null && custom.IsSet(connect.Value.Flags))
				{
					key = connect.Key;
				}
			}
			return key ?? node.GetConnect().First().Key;
		}

		private string Display(int key)
		{
			char c;
			return _chars.TryGetValue(key, out c) ? c.ToString() : "";
		}

		/// <summary>
		/// 読みのオートマトンを作る。spell は読みの位置ごとの綴り（最初の綴りが既定で優先）。
		/// キーマップにない文字を含む綴りは使わず、打てる綴りのない文字は飛ばす
		/// </summary>
		protected InputAutomaton Build(string reading, Func<string, int, List<Spelling>> spell)
		{
			// The extra slot at reading.Length holds an empty list, so a spelling whose Next is
			// the end can still be looked up.
			var spellings = new List<Spelling>[reading.Length + 1];
			for (var i = 0; i <= reading.Length; i++)
			{
				// A spelling is kept only if every letter has a key code, which also guarantees
				// that Node's _codes lookup succeeds.
				spellings[i] = i < reading.Length ? spell(reading, i).Where(x => x.Keys.All(_codes.ContainsKey)).ToList() : new List<Spelling>();
				if (i < reading.Length && spellings[i].Count == 0)
				{
					// An empty spelling lets Closure pass straight over this character. If _codes
					// is empty, every position ends up like this and the root accepts, as it does
					// for an empty reading.
					spellings[i].Add(new Spelling("", 0, i + 1));
				}
			}
			return Node(Closure(new List<Tuple<int, string>>() { Tuple.Create(0, "") }, spellings), spellings, new Dictionary<string, InputAutomaton>());
		}

		/// <summary>
		/// (位置, その位置から打った文字) の組に、打ち終えた綴りの次の位置を加え、先のない組を除く
		/// </summary>
		private static List<Tuple<int, string>> Closure(List<Tuple<int, string>> states, List<Spelling>[] spellings)
		{
			var all = new List<Tuple<int, string>>(states);
			// The list grows while it is scanned, so chains of finished spellings are followed to
			// the end: with si finished at 0, the pair (0,"si") adds (1,"").
			for (var i = 0; i < all.Count; i++)
			{
				foreach (var s in spellings[all[i].Item1].Where(x => x.Keys == all[i].Item2))
				{
					var next = Tuple.Create(s.Next, "");
					if (!all.Contains(next))
					{
						all.Add(next);
					}
				}
			}
			// Pairs that no spelling can extend are removed; if none remain, the state has no
			// edges and accepts.
			return all.Where(x => spellings[x.Item1].Any(s => s.Keys.Length > x.Item2.Length && s.Keys.StartsWith(x.Item2, StringComparison.Ordinal))).ToList();
		}

		/// <summary>
		/// 組の集合の状態（同じ集合は同じ状態）。辺は綴りの順に足すので、最初の辺が既定の綴り
		/// </summary>
		private InputAutomaton Node(List<Tuple<int, string>> states, List<Spelling>[] spellings, Dictionary<string, InputAutomaton> nodes)
		{
			// The key joins the pairs in order, so an identical list reuses one node and its
			// successors.
			var id = string.Join("|", states.Select(x => x.Item1 + ":" + x.Item2));
			InputAutomaton node;
			if (nodes.TryGetValue(id, out node))
			{
				return node;
			}
			node = new InputAutomaton();
			nodes[id] = node;

			var order = new List<char>();
			var targets = new Dictionary<char, List<Tuple<int, string>>>();
			var flags = new Dictionary<char, long>();
			foreach (var state in states)
			{
				foreach (var s in spellings[state.Item1].Where(x => x.Keys.Length > state.Item2.Length && x.Keys.StartsWith(state.Item2, StringComparison.Ordinal)))
				{
					// Pairs are grouped by the next letter they would type, in spelling order, so
					// the default spelling's letter becomes the first edge.
					var c = s.Keys[state.Item2.Length];
					if (!targets.ContainsKey(c))
					{
						order.Add(c);
						targets[c] = new List<Tuple<int, string>>();
						flags[c] = 0;
					}
					var target = Tuple.Create(state.Item1, state.Item2 + c);
					if (!targets[c].Contains(target))
					{
						targets[c].Add(target);
					}
					// The edge carries the options of every spelling that passes through it.
					flags[c] |= s.Flags;
				}
			}
			foreach (var c in order)
			{
				node.SetConnect(_codes[c], new InputAutomaton.Connect(Node(Closure(targets[c], spellings), spellings, nodes), new BitFlag(_options) { Bits = flags[c] }));
			}
			return node;
		}
	}
}
