/*
 * Gives each position of a kana reading its romaji spellings, and lets InputFilterBase.Build merge
 * them into one automaton. Spell normalizes the character first. It doubles the next spelling's
 * first consonant for っ, and offers nn, xn and, before a suitable consonant, n for ん. Kana
 * followed by a small ゃゅょ also get two-position spellings, and other ASCII characters type as
 * themselves in lowercase. Option bits are attached to the spellings they name, so FromAutomaton
 * can prefer them.
 */
using System.Collections.Generic;
using System.Linq;
using com.garvilin.WeatherTyping.plugin.input;

namespace com.garvilin.WeatherTyping.plugin.standard
{
	/// <summary>
	/// ローマ字の入力フィルタ。ひらがな（カタカナ）の読みを、よく使う綴りのどれでも打てるようにする。
	/// オプションなしなら表の最初の綴りを、オプション（し shi, ち chi, つ tsu, ふ fu, じ ji）があればその綴りを優先する
	/// </summary>
	public class RomajiInputFilter : InputFilterBase
	{
		// オプションと、それで優先する綴り
		private static readonly Dictionary<string, long> _options = new Dictionary<string, long>()
		{
			{"shi", 1}, {"chi", 2}, {"tsu", 4}, {"fu", 8}, {"ji", 16},
		};

		// かな → 綴り（最初が既定）
		private static readonly Dictionary<char, string[]> _kana = (
			"あ:a い:i う:u え:e お:o か:ka き:ki く:ku け:ke こ:ko さ:sa し:si,shi,ci す:su せ:se そ:so " +
			"た:ta ち:ti,chi つ:tu,tsu て:te と:to な:na に:ni ぬ:nu ね:ne の:no は:ha ひ:hi ふ:hu,fu へ:he ほ:ho " +
			"ま:ma み:mi む:mu め:me も:mo や:ya ゆ:yu よ:yo ら:ra り:ri る:ru れ:re ろ:ro わ:wa ゐ:wi ゑ:we を:wo " +
			"が:ga ぎ:gi ぐ:gu げ:ge ご:go ざ:za じ:zi,ji ず:zu ぜ:ze ぞ:zo だ:da ぢ:di づ:du で:de ど:do " +
			"ば:ba び:bi ぶ:bu べ:be ぼ:bo ぱ:pa ぴ:pi ぷ:pu ぺ:pe ぽ:po ゔ:vu " +
			"ぁ:la,xa ぃ:li,xi ぅ:lu,xu ぇ:le,xe ぉ:lo,xo ゃ:lya,xya ゅ:lyu,xyu ょ:lyo,xyo ゎ:lwa,xwa っ:ltu,xtu,ltsu,xtsu"
			).Split(' ').ToDictionary(x => x[0], x => x.Substring(2).Split(','));

		// 小さいゃゅょを続けて 1 つの綴りにできるかな
		private const string YouonBase = "きしちにひみりぎじぢびぴ";
		private const string Youon = "ゃゅょ";

		// っ で重ねる子音
		private const string Doubled = "bcdfghjkmprstvwyz";

		// 記号 → 打つ文字（2 文字ずつ）
		private const string Symbols = "ー-、,。.・/「[」]";

		public RomajiInputFilter()
			: base("Romaji", 1, _options.Count, "106 キーボード", "101 Keyboard")
		{
		}

		public override InputAutomaton ToAutomaton(string hira, InputKeyboard kb)
		{
			return Build(hira, Spell);
		}

		private List<Spelling> Spell(string reading, int pos)
		{
			var list = new List<Spelling>();
			var c = Normalize(reading[pos]);
			var hasNext = pos + 1 < reading.Length;
			if (c == 'っ')
			{
				// 次の綴りの最初の子音を重ねる
				if (hasNext)
				{
					// The doubled spelling keeps the next spelling's Next and flags, so before つ,
					// tsu becomes ttsu under the tsu option.
					list.AddRange(Spell(reading, pos + 1).Where(x => x.Keys.Length > 0 && Doubled.IndexOf(x.Keys[0]) >= 0).Select(x => new Spelling(x.Keys[0] + x.Keys, x.Flags, x.Next)));
				}
				list.AddRange(_kana[c].Select(x => new Spelling(x, 0, pos + 1)));
			}
			else if (c == 'ん')
			{
				list.Add(new Spelling("nn", 0, pos + 1));
				list.Add(new Spelling("xn", 0, pos + 1));
				// n だけは、次が n, y 以外の子音で始まるときだけ
				if (hasNext && Spell(reading, pos + 1).All(x => x.Keys.Length > 0 && x.Keys[0] >= 'a' && x.Keys[0] <= 'z' && "aiueony".IndexOf(x.Keys[0]) < 0))
				{
					// For かんじ every spelling of じ starts with z or j, so n alone is offered;
					// before な or at the end it is not.
					list.Add(new Spelling("n", 0, pos + 1));
				}
			}
			else if (_kana.ContainsKey(c))
			{
				// Index 0 to 2 of the small kana picks a, u or o: しゃ gives sya and sha (shi
				// option), じゃ gives zya, ja (ji option) and jya.
				var youon = hasNext && YouonBase.IndexOf(c) >= 0 ? Youon.IndexOf(Normalize(reading[pos + 1])) : -1;
				if (youon >= 0)
				{
					// きゃ kya, しゃ sya/sha, じゃ zya/ja/jya など
					var vowel = "auo"[youon];
					foreach (var s in _kana[c].Where(x => x != "ci"))
					{
						var stem = s.Substring(0, s.Length - 1);
						if (stem.EndsWith("h") || stem == "j")
						{
							list.Add(new Spelling(stem + vowel, Flags(s), pos + 2));
						}
						if (!stem.EndsWith("h"))
						{
							list.Add(new Spelling(stem + "y" + vowel, stem == "j" ? 0 : Flags(s), pos + 2));
						}
					}
				}
				// 1 文字ずつ（拗音をまとめて打てるときは優先しない）
				list.AddRange(_kana[c].Select(x => new Spelling(x, youon >= 0 ? 0 : Flags(x), pos + 1)));
			}
			else if (c < 0x80 && !char.IsControl(c))
			{
				list.Add(new Spelling(char.ToLowerInvariant(c).ToString(), 0, pos + 1));
			}
			return list;
		}

		private static long Flags(string spelling)
		{
			long flags;
			return _options.TryGetValue(spelling, out flags) ? flags : 0;
		}

		/// <summary>
		/// カタカナ → ひらがな、全角英数記号 → 半角、長音・句読点など → キーの文字
		/// </summary>
		private static char Normalize(char c)
		{
			if (c >= 'ァ' && c <= 'ヴ')
			{
				return (char)(c - 0x60);
			}
			if (c >= '！' && c <= '～')
			{
				return (char)(c - 0xFEE0);
			}
			var i = Symbols.IndexOf(c);
			// Only characters at even indexes of Symbols are replaced by the one after them, so ー
			// becomes - while - itself, at an odd index, stays as it is.
			return i >= 0 && i % 2 == 0 ? Symbols[i + 1] : c;
		}
	}
}
