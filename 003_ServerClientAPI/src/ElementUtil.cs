/*
 * Classifies, compares, parses and colours values of the ELEMENT enum for the rest of the game.
 * The range checks and the random pool depend on the order in which ELEMENT members are declared.
 * The parsers turn one-letter codes, lowercase words and single-letter suffixes into elements, and
 * Suffix turns an element back into a suffix. Match, IsWeak, Inverse and StrongInverse all encode
 * one affinity table: RED beats GREEN, GREEN beats BLUE, BLUE beats RED, and WHITE and PURPLE beat
 * each other.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public static class ElementUtil {

    public static bool IsNormal(ELEMENT elem)
    {
        // Range checks rely on ELEMENT declaration order. Here that means WHITE through LIFE
        // inclusive.
        if (ELEMENT.WHITE <= elem && elem <= ELEMENT.LIFE) return true;

        return false;
    }

    /// <summary>
    /// This uses the same declaration-order rule as IsNormal, but the range runs from WHITE through
    /// GEM inclusive, so it admits every member declared between those two.
    /// </summary>
    public static bool IsGem(ELEMENT elem)
    {
        if (ELEMENT.WHITE <= elem && elem <= ELEMENT.GEM) return true;

        return false;
    }

    public static bool IsDust(ELEMENT elem)
    {
        if (elem == ELEMENT.PURPLE) return true;

        return false;
    }

    public static bool IsMulti(ELEMENT elem)
    {
        if (elem == ELEMENT.MULTI) return true;

        return false;
    }

    /// <summary>
    /// This is true for ENEMY_SP and for every member declared after it, so any member appended
    /// past ENEMY_SP also passes.
    /// </summary>
    public static bool IsEnemySp(ELEMENT elem)
    {
        if (ELEMENT.ENEMY_SP <= elem) return true;

        return false;
    }

    /// <summary>
    /// Unlike IsEnemySp, only the exact ENEMY_SP value passes here.
    /// </summary>
    public static bool IsWitchBreathe(ELEMENT elem)
    {
        if(elem == ELEMENT.ENEMY_SP) return true;
        return false;
    }

    public static bool IsMeteo(ELEMENT elem) {
        if (elem == ELEMENT.E_METEO) return true;

        return false;
    }

    public static bool IsHeavy(ELEMENT elem) {
        if (elem == ELEMENT.E_HEAVY) return true;

        return false;
    }

    public static bool IsRandomBox(ELEMENT elem) {
        if (elem == ELEMENT.RANDOM_BOX) return true;

        return false;
    }

    public static bool IsNone(ELEMENT elem) {
        if (elem == ELEMENT.NONE) return true;

        return false;
    }

	/// <summary>
	/// This is an inclusive range from WHITE through MULTI in declaration order.
	/// </summary>
	public static bool IsLessMulti(ELEMENT elem) {
        
        if (ELEMENT.WHITE <= elem && elem <= ELEMENT.MULTI)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// PURPLE itself is excluded here, while IsLessThanPurpleSub below keeps the same lower bound,
    /// includes PURPLE and can be called as an extension method.
    /// </summary>
    public static bool IsLessThanPurple(ELEMENT elem) {
        if (ELEMENT.WHITE <= elem && elem < ELEMENT.PURPLE) return true;

        return false;
    }

    public static bool IsLessThanPurpleSub(this ELEMENT elem) {
        if (ELEMENT.WHITE <= elem && elem <= ELEMENT.PURPLE) return true;

        return false;
    }

    /// <summary>
    /// MULTI acts as a wildcard for any element that passes IsNormal, on either side. Any other
    /// pair must be identical, so two MULTI values are equal through the last check.
    /// </summary>
    public static bool Equal(ELEMENT elemS, ELEMENT elemT) {


        if (elemS == ELEMENT.MULTI && IsNormal(elemT)) return true;

        if (elemT == ELEMENT.MULTI && IsNormal(elemS)) return true;

        if (elemS == elemT) return true;

        return false;
    }

    /// <summary>
    /// This is true exactly where Match returns a positive value. For example, IsWeak(RED, GREEN)
    /// is true, but IsWeak(GREEN, RED) is false.
    /// </summary>
    public static bool IsWeak(ELEMENT source, ELEMENT dist) {
        switch (source) {
        case ELEMENT.RED:
            return dist == ELEMENT.GREEN;
        case ELEMENT.GREEN:
            return dist == ELEMENT.BLUE;
        case ELEMENT.BLUE:
            return dist == ELEMENT.RED;
        case ELEMENT.WHITE:
            return dist == ELEMENT.PURPLE;
        case ELEMENT.PURPLE:
            return dist == ELEMENT.WHITE;
        default:
            break;
        }
        return false;
    }

    /// <summary>
    /// The result is 1 when elemS beats elemT in the RED, GREEN, BLUE cycle, and -1 for the
    /// reverse. For example, Match(RED, GREEN) is 1 and Match(GREEN, RED) is -1. WHITE against
    /// PURPLE gives 2 in both directions, and every other pair gives 0.
    /// </summary>
    public static int Match(ELEMENT elemS, ELEMENT elemT) {
		switch (elemS) {
		case ELEMENT.RED:
			if (elemT == ELEMENT.GREEN) return 1;
			if (elemT == ELEMENT.BLUE) return -1;
			break;
		case ELEMENT.GREEN:
			if (elemT == ELEMENT.BLUE) return 1;
			if (elemT == ELEMENT.RED) return -1;
			break;
		case ELEMENT.BLUE:
			if (elemT == ELEMENT.RED) return 1;
			if (elemT == ELEMENT.GREEN) return -1;
			break;
		case ELEMENT.WHITE:
			if (elemT == ELEMENT.PURPLE) return 2;
			break;
		case ELEMENT.PURPLE:
			if (elemT == ELEMENT.WHITE) return 2;
			break;
		default:
			break;
		}
		return 0;
	}

    /// <summary>
    /// This is a plain cast with no range check, and element(int) below is its exact reverse.
    /// </summary>
    public static int ToIndex(ELEMENT elem) {
        return (int)elem;
    }

    /// <summary>
    /// An int with no matching member is still cast, which yields an ELEMENT value outside the
    /// declared members.
    /// </summary>
    public static ELEMENT element(int index) {
        return (ELEMENT)index;
    }

    // 互換性維持
    public static ELEMENT Element(int index) {
        return element(index);
    }

	/// <summary>
	/// Each recognised uppercase letter adds one element in string order, and unknown characters
	/// are skipped. For example, "RG" gives [RED, GREEN] and "RxG" gives the same list.
	/// </summary>
	public static List<ELEMENT> elements(string name) {
		List<ELEMENT> list = new List<ELEMENT>();
		foreach (char c in name) {
			switch (c) {
			case 'R':
				list.Add(ELEMENT.RED);
				break;
			case 'G':
				list.Add(ELEMENT.GREEN);
				break;
			case 'B':
				list.Add(ELEMENT.BLUE);
				break;
			case 'W':
				list.Add(ELEMENT.WHITE);
				break;
			case 'P':
				list.Add(ELEMENT.PURPLE);
				break;
			case 'L':
				list.Add(ELEMENT.LIFE);
				break;
			case 'M':
				list.Add(ELEMENT.MULTI);
				break;
            case 'F':
                list.Add(ELEMENT.ENEMY_SP);
                break;
            case 'H':
                list.Add(ELEMENT.E_HEAVY);
                break;
			default:
				// エラー
				break;
            }
		}
        // When no letter matched, the whole string is parsed as a word. So "red" gives [RED], and
        // an empty string gives [NONE].
        if (list.Count <= 0)
        {
            list.Add(element(name));
        }
		return list;
	}

    /// <summary>
    /// Matching is exact and case-sensitive. Both "any" and "all" map to ANY, and any unrecognised
    /// word, including "", returns NONE.
    /// </summary>
    public static ELEMENT element(string name) {
		if (name == "white") return ELEMENT.WHITE;
		if (name == "red") return ELEMENT.RED;
		if (name == "blue") return ELEMENT.BLUE;
		if (name == "green") return ELEMENT.GREEN;
		if (name == "purple") return ELEMENT.PURPLE;
        if (name == "life") return ELEMENT.LIFE;
        if (name == "multi") return ELEMENT.MULTI;
        if (name == "multi2") return ELEMENT.MULTI2;
        if (name == "any") return ELEMENT.ANY;
        if (name == "all") return ELEMENT.ANY;
        if (name == "gem") return ELEMENT.GEM;
        if (name == "lock") return ELEMENT.LOCK;
        if (name == "none") return ELEMENT.NONE;
        if (name == "fire") return ELEMENT.ENEMY_SP;
        if (name == "heavy") return ELEMENT.E_HEAVY;

        return ELEMENT.NONE;
	}

    // 互換性維持
    public static ELEMENT Element(string name) {
        return element(name);
    }
    
    /// <summary>
    /// This is the reverse of Suffix for the six coloured elements, and it also accepts "m" for
    /// MULTI. Unknown input maps to ANY, so Suffix(MULTI), which is "x", comes back as ANY.
    /// </summary>
    public static ELEMENT SuffixToElement(string name)
    {
        if (name == "w") return ELEMENT.WHITE;
        if (name == "r") return ELEMENT.RED;
        if (name == "b") return ELEMENT.BLUE;
        if (name == "g") return ELEMENT.GREEN;
        if (name == "p") return ELEMENT.PURPLE;
        if (name == "l") return ELEMENT.LIFE;
        if (name == "m") return ELEMENT.MULTI;
        return ELEMENT.ANY;
    }

    /// <summary>
    /// Every element other than these six, including MULTI and NONE, gets "x".
    /// </summary>
    public static string Suffix(this ELEMENT elem) {
		switch (elem) {
		case ELEMENT.WHITE:
			return "w";
		case ELEMENT.RED:
			return "r";
		case ELEMENT.BLUE:
			return "b";
		case ELEMENT.GREEN:
			return "g";
		case ELEMENT.PURPLE:
			return "p";
        case ELEMENT.LIFE:
            return "l";
        default:
			break;
		}
		return "x";
    }

    public static string SUFFIX(ELEMENT elem) {
        return Suffix(elem).ToUpper();
    }

	/// <summary>
	/// An ANY entry in the list matches every element, and an empty list never matches.
	/// </summary>
	public static bool Contain(List<ELEMENT> elements, ELEMENT element) {
		foreach (ELEMENT elem in elements) {
			if (elem == element || elem == ELEMENT.ANY) return true;
		}
		return false;
	}

	/// <summary>
	/// This returns the element that elem beats, so Match(elem, Inverse(elem)) is positive. For
	/// example, RED gives GREEN, and members outside the table come back unchanged.
	/// </summary>
	public static ELEMENT Inverse(ELEMENT elem) {
		switch (elem) {
        case ELEMENT.PURPLE:
            return ELEMENT.WHITE;
        case ELEMENT.WHITE:
            return ELEMENT.PURPLE;
        case ELEMENT.RED:
            return ELEMENT.GREEN;
		case ELEMENT.BLUE:
			return ELEMENT.RED;
		case ELEMENT.GREEN:
			return ELEMENT.BLUE;
		default:
			break;
		}
		return elem;
    }

    /// <summary>
    /// This returns the element that beats elem, so for example RED gives BLUE, since Match(BLUE,
    /// RED) is 1. WHITE and PURPLE still swap, and other members come back unchanged.
    /// </summary>
    public static ELEMENT StrongInverse(ELEMENT elem)
    {
        switch (elem)
        {
            case ELEMENT.PURPLE:
                return ELEMENT.WHITE;
            case ELEMENT.WHITE:
                return ELEMENT.PURPLE;
            case ELEMENT.RED:
                return ELEMENT.BLUE;
            case ELEMENT.BLUE:
                return ELEMENT.GREEN;
            case ELEMENT.GREEN:
                return ELEMENT.RED;
            default:
                break;
        }
        return elem;
    }


    public static ELEMENT GetRandom() {
        // The int overload of Random.Range excludes its max, so PURPLE is never returned, only
        // values from WHITE up to the one declared before it.
        return (ELEMENT)UnityEngine.Random.Range((int)ELEMENT.WHITE, (int)ELEMENT.PURPLE);
    }

    // (指定された)要素配列(1以上)からランダムで要素を取る、指定された要素は除外する(同じ要素しか配列に無い場合は未除外)
    public static ELEMENT GetRandomRange(List<ELEMENT> elems, ELEMENT block_elem = ELEMENT.NONE)
    {
        // Values are shuffled as ints so that a given list is never reordered. An empty list skips
        // straight to the fixed pool below.
        List<int> rand = new List<int>();

        // 元の要素配列に要素がある場合はその中からランダムで決める
        if (elems.Count > 0)
        {
            for (int i = 0; i < elems.Count; ++i)
            {
                rand.Add((int)elems[i]);
            }

            // This is a Fisher–Yates shuffle: the int Range excludes its max, so r runs from 0 to
            // i and includes i.
            for (int i = (elems.Count - 1); 0 < i; --i)
            {
                int r = UnityEngine.Random.Range(0, i + 1);
                int tmp = rand[i];
                rand[i] = rand[r];
                rand[r] = tmp;
            }

            // With no blocked element, the first shuffled entry is the random pick.
            if (ElementUtil.IsNone(block_elem)) return (ELEMENT)rand[0];

            // This returns the first entry that differs from block_elem. If every entry equals it,
            // for example [RED, RED] with RED blocked, control falls through to the fixed pool.
            for (int i = 0; i < elems.Count; ++i)
            {
                if (block_elem != (ELEMENT)rand[i]) return (ELEMENT)rand[i];
            }
        }

        // 以下は旧仕様(変更予定なし)
        rand.Clear();

        // The pool is indexed by element value up to (int)LIFE, so it relies on WHITE being declared
        // as 0.
        for (int i = (int)ELEMENT.WHITE; i <= (int)ELEMENT.LIFE; ++i)
        {
            rand.Add(i);
        }

        // Here Range(0, i) yields only 0 to i-1, so the value at each position i is always swapped
        // with one at an earlier index.
        for (int i = ((int)ELEMENT.LIFE); 0 < i; --i)
        {
            int r = UnityEngine.Random.Range(0, i);
            int tmp = rand[i];
            rand[i] = rand[r];
            rand[r] = tmp;
        }

        if (ElementUtil.IsNone(block_elem)) return (ELEMENT)rand[0];

        // The pool holds distinct values, so at most one entry can equal block_elem and be
        // skipped.
        for (int i = 0; i <= ((int)ELEMENT.LIFE); ++i)
        {
            if (block_elem != (ELEMENT)rand[i]) return (ELEMENT)rand[i];
        }

        return block_elem;
    }

    /// <summary>
    /// Player-side tints are softened colours. LIFE is yellow, ANY is black, and every other member
    /// falls back to white.
    /// </summary>
    public static Color GetElementColor(ELEMENT elem)
    {
        Color col;
        switch (elem)
        {
            case ELEMENT.PURPLE:
                col = new Color(1.0f, 0.5f, 1.0f);
                break;
            case ELEMENT.WHITE:
                col = new Color(0.8f, 0.8f, 0.8f);
                break;
            case ELEMENT.RED:
                col = new Color(1.0f, 0.5f, 0.5f);
                break;
            case ELEMENT.BLUE:
                col = new Color(0.5f, 1.0f, 1.0f);
                break;
            case ELEMENT.GREEN:
                col = new Color(0.5f, 1.0f, 0.5f);
                break;
            case ELEMENT.LIFE:
                col = Color.yellow;
                break;
            case ELEMENT.ANY:
                col = Color.black;
                break;
            default:
                col = new Color(1f, 1f, 1f);
                break;
        }

        return col;
    }

    /// <summary>
    /// Enemy-side colours are fully saturated. LIFE, ANY and every unlisted member are white here.
    /// </summary>
    public static Color GetEnemyElementColor(ELEMENT elem)
    {
        Color col;
        switch (elem)
        {
            case ELEMENT.PURPLE:
                col = new Color(1f, 0f, 1f);
                break;
            case ELEMENT.WHITE:
                col = new Color(0.8f, 0.8f, 0.8f);
                break;
            case ELEMENT.RED:
                col = new Color(1f, 0f, 0f);
                break;
            case ELEMENT.BLUE:
                col = new Color(0.0f, 0f, 1f);
                break;
            case ELEMENT.GREEN:
                col = new Color(0.0f, 1f, 0f);
                break;
            default:
                col = new Color(1f, 1f, 1f);
                break;
        }

        return col;
    }

}
