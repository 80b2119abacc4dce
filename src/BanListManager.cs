/*
 * Detects banned words in text with a character trie built from a word list. loadBanList replaces
 * any previous trie. isBan starts a match at every position of the input and walks the trie until
 * a character has no branch or a node marks the end of a banned word. Until a list is loaded,
 * every string passes.
 */
using UnityEngine;
using System.Collections.Generic;
using LitJson;
using com.ootii.Messages;


/// <summary>
/// 不和谐词语过滤
/// </summary>
public static class BanListManager
{
    class charChain
    {
        public bool terminal = false;
        public char theChar;

        Dictionary<char, charChain> nextChars = new Dictionary<char, charChain>();

        public charChain() { }
        public charChain(char c) { theChar = c; }

        public charChain getNext(char c)
        {
            if (nextChars.ContainsKey(c))
                return nextChars[c];
            return null;
        }

        /// <summary>
        /// Recursively adds s from startIdx, creating nodes where needed and marking the node for
        /// the last character as terminal; s must not be empty, since s[startIdx] is read first.
        /// </summary>
        public void addChars(string s, int startIdx = 0)
        {
            char thisChar = s[startIdx];
            charChain nextChar;
            if (!nextChars.ContainsKey(thisChar))
            {
                nextChar = new charChain(thisChar);
                nextChars[thisChar] = nextChar;
            }
            else
                nextChar = nextChars[thisChar];

            startIdx++;
            if (startIdx >= s.Length)
                nextChar.terminal = true;
            else
                nextChar.addChars(s, startIdx);
        }
    }

    static charChain banLists;

    public static void loadBanList(string[] lists)
    {
        banLists = new charChain();

        for (int i = 0; i < lists.Length; ++i)
            banLists.addChars(lists[i]);
    }

    public static bool isBan(string str)
    {
        if (banLists != null)
        {
            for (int i = 0; i < str.Length; ++i)
            {
                charChain curNode = banLists;
                // For example, with "ab" banned, the input "xaby" fails at x, then from a reaches
                // the terminal b and returns true. Matching is case-sensitive.
                for (int k = i; k < str.Length; ++k)
                {
                    curNode = curNode.getNext(str[k]);
                    if (curNode == null)
                        break;

                    if (curNode.terminal)
                        return true;
                }
            }
        }
        return false;
    }
}
