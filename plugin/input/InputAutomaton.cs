/*
 * Models one state of a typing automaton: outgoing edges keyed by key code, each carrying the
 * option bits that make it preferred, and a state with no edges counts as accepted. Input follows
 * an edge and records on the target the state and key it came from, listing the target in one
 * static list shared by all instances. Clear undoes those back-links, and
 * InputFilterBase.FromAutomaton walks them to rebuild the typed text.
 */
using System;
using System.Collections.Generic;
using com.garvilin.WeatherTyping.plugin.helper;

namespace com.garvilin.WeatherTyping.plugin.input
{
	/// <summary>
	/// 入力のオートマトンの状態。辺はキーコードごとに 1 つで、辺のない状態が受理状態。
	/// 入力で進んだ経路を覚えていて、入力フィルタはそれで入力済みの文字列を表示する
	/// </summary>
	[Serializable]
	public class InputAutomaton
	{
		/// <summary>
		/// 辺
		/// </summary>
		[Serializable]
		public class Connect
		{
			/// <summary>
			/// この辺を優先させるオプション
			/// </summary>
			public BitFlag Flags { get; set; }

			/// <summary>
			/// 行き先
			/// </summary>
			public InputAutomaton Next { get; set; }

			/// <summary>
			/// 受理状態へ行く辺
			/// </summary>
			public Connect()
				: this(new InputAutomaton(), new BitFlag(0))
			{
			}

			public Connect(InputAutomaton next, BitFlag flags)
			{
				Next = next;
				Flags = flags;
			}
		}

		// 経路を覚えた状態（次の単語に持ち越さないよう Clear で忘れる）
		private static readonly List<InputAutomaton> _routed = new List<InputAutomaton>();

		private readonly Dictionary<int, Connect> _connect = new Dictionary<int, Connect>();

		/// <summary>
		/// 入力でこの状態に来たときの前の状態とキー
		/// </summary>
		public InputAutomaton Previous { get; private set; }
		public int PreviousKey { get; private set; }

		/// <summary>
		/// 入力で覚えた経路をすべて忘れる
		/// </summary>
		public static void Clear()
		{
			// The lock guards the static list that every instance's Input also writes to.
			lock (_routed)
			{
				foreach (var automaton in _routed)
				{
					automaton.Previous = null;
				}
				_routed.Clear();
			}
		}

		public bool IsAccept()
		{
			return _connect.Count == 0;
		}

		/// <summary>
		/// キーコード → 辺（追加した順）
		/// </summary>
		public Dictionary<int, Connect> GetConnect()
		{
			return _connect;
		}

		public void SetConnect(int key, Connect c)
		{
			_connect[key] = c;
		}

		/// <summary>
		/// キーを入力する。合えば次の状態、合わなければこの状態のまま（isWait = true）
		/// </summary>
		public InputAutomaton Input(int key, out bool isWait)
		{
			Connect c;
			// A key with no edge leaves the caller on this state, so a wrong keystroke neither
			// moves nor records anything.
			isWait = !_connect.TryGetValue(key, out c);
			if (isWait)
			{
				return this;
			}
			lock (_routed)
			{
				// This overwrites any earlier back-link, so a state reachable by several routes
				// remembers only the latest one.
				c.Next.Previous = this;
				c.Next.PreviousKey = key;
				_routed.Add(c.Next);
			}
			return c.Next;
		}

		/// <summary>
		/// キーを入力する。合えば accepted = true で次の状態、合わなければこの状態
		/// </summary>
		public InputAutomaton Input(int key, ref bool accepted, IInputCustom custom)
		{
			bool isWait;
			var next = Input(key, out isWait);
			accepted = !isWait;
			return next;
		}
	}
}
