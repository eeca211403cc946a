using System.Collections;
using System.Linq;
using UnityEngine;

public class SymbolResultData
{
    public string name;
    // what three, four and five of a kind pay on a line, times the bet
    public float[] pays;
    public bool hasSound, hasAnimation, isScatter;
}

public class ResultItem
{
    public int line;
    // Vector2(row, reel) of each symbol that wins
    public ArrayList symbolsPositions;
    public SymbolResultData resultData;
}

// The slot's rules: the symbols and their pays, the reel strips, the paylines and what a stop wins.
public class ResultChecker : MySingleton<ResultChecker>
{
    private const string NAMES = "cherry lemon orange plum bell melon grapes bar seven scatter";
    private const string PAYS = "5,10,25 5,10,25 5,15,30 10,20,50 10,25,75 15,30,100 20,40,150 25,75,250 50,150,500 0,0,0";
    // each strip holds the symbols by number; a stop shows its symbol and the next two, top to bottom
    private static readonly string[] STRIPS = { "0123456708192304", "3041526370849102", "1403250617029384", "2130405617283940", "4021305162073849" };
    // the row (0 top, 2 bottom) that each payline crosses on each reel; line 1 is the middle row
    private static readonly string[] LINES = ("11111 00000 22222 01210 21012 00100 22122 12221 10001 10101 "
        + "12121 01010 21212 11011 11211 01110 21112 02020 20202 02220").Split(' ');
    // a new player's first spin stops on three sevens across line 1
    private static readonly int[] FIRST_SPIN = { 8, 9, 13, 0, 0 };
    private readonly SymbolResultData[] symbols;
    public readonly string[][] reels;

    public ResultChecker()
    {
        string[] pays = PAYS.Split(' ');
        symbols = NAMES.Split(' ').Select((name, i) => new SymbolResultData { name = name + i, pays = pays[i].Split(',').Select(float.Parse).ToArray(),
            hasSound = i >= 7, hasAnimation = i >= 5, isScatter = name == "scatter" }).ToArray();
        reels = STRIPS.Select(strip => strip.Select(c => symbols[c - '0'].name).ToArray()).ToArray();
    }

    public SymbolResultData getSymbolResultData(int number)
    {
        return symbols[number];
    }
    public SymbolResultData getSymbolResultData(string name)
    {
        return symbols.First(s => s.name == name);
    }

    public void getWinResult(int spinCount, int lines, out ArrayList stops)
    {
        stops = spinCount == 0 ? new ArrayList(FIRST_SPIN) : null;
    }

    // reels[reel][row] holds the names shown; betIndex is the bet less one
    public float processResult(int lines, string[][] reels, float betIndex, out ArrayList winResults, out ArrayList freeSpins)
    {
        winResults = new ArrayList();
        freeSpins = new ArrayList();
        for (int reel = 0; reel < reels.Length; reel++)
        {
            for (int row = 0; row < reels[reel].Length; row++)
            {
                if (getSymbolResultData(reels[reel][row]).isScatter)
                {
                    freeSpins.Add(new Vector2(row, reel));
                }
            }
        }
        float win = 0;
        for (int line = 1; line <= lines; line++)
        {
            ArrayList positions = new ArrayList();
            SymbolResultData first = getSymbolResultData(reels[0][LINES[line - 1][0] - '0']);
            for (int reel = 0; reel < reels.Length && reels[reel][LINES[line - 1][reel] - '0'] == first.name; reel++)
            {
                positions.Add(new Vector2(LINES[line - 1][reel] - '0', reel));
            }
            if (positions.Count >= 3 && !first.isScatter)
            {
                win += first.pays[positions.Count - 3] * (betIndex + 1);
                winResults.Add(new ResultItem { line = line, symbolsPositions = positions, resultData = first });
            }
        }
        return win;
    }
}
