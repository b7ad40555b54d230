/*
 * Rolls dice with UnityEngine.Random and can show the throw through DiceUI when display is set and
 * a position is given. characTest passes when the total of the lowest kept dice is at or under a
 * target. The cumulated methods total dice with a per-die bonus and floor, a single bonus, or a
 * multiplier. multipleSingleTest counts dice that reach a target, with optional rerolls and forced
 * successes, and adds to each player's stats. The shorter overloads only fill in defaults: no
 * cheat, keep all dice, no reroll.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
internal static class Dice  {
	public static bool characTest(int faces, int numberOfDices,int neededResult,bool display=false,Vector3? basePos=null)
	{
		return characTest(faces, numberOfDices, neededResult, display, false, numberOfDices, basePos);
	}
    public static bool characTest(int faces, int numberOfDices, int neededResult, bool display, bool cheat, Vector3? basePos = null)
        {
            return characTest(faces, numberOfDices, neededResult, display, cheat,numberOfDices, basePos);
        }
    public static bool characTest(int faces, int numberOfDices, int neededResult, bool display,bool cheat,int howManyToKeep, Vector3? basePos = null)
	{
        int[] results = new int[numberOfDices];
		int sum=0;
		for (int i=0;i<numberOfDices;++i)
		{
            // With cheat, each die is capped at neededResult/numberOfDices, so the total can't
            // exceed the target. Example: 2 dice, target 7, faces 6 gives range 4, so rolls are 1
            // to 3 and the sum is at most 6.
            int range = cheat ? (Mathf.Min(faces + 1, 1 + (neededResult / numberOfDices))) : (faces + 1);
            // Range's upper bound is exclusive for ints, so this gives 1 to range-1.
            int result = UnityEngine.Random.Range(1,range);
			results[i] = result;
			sum+=result;
		}
        // Keeps only the lowest howManyToKeep rolls. Example: rolls 5, 2, 4 keeping 2 gives 2+4 =
        // 6. The display still shows every unsorted roll.
        if (numberOfDices != howManyToKeep)
        {
            List<int> resultsSorted = new List<int>();
            resultsSorted.AddRange(results);
            resultsSorted.Sort(delegate(int n1, int n2)
            {
                return n1.CompareTo(n2);
            });
            sum = 0;
            for (int j = 0; j < howManyToKeep; ++j)
            {
                sum += resultsSorted[j];
            }
        }
		// Lower is better in this test: the check passes at or under neededResult.
		if (sum<=neededResult)
		{
			if (display && basePos.HasValue)
			{
				DiceUI.singleton.showDiceGlobalTest(results,true, basePos.Value);
			}
			return true;
		}
		else
		{
			if (display && basePos.HasValue)
			{
				DiceUI.singleton.showDiceGlobalTest(results,false, basePos.Value);
			}
			return false;
		}
	}
	public static int cumulatedDices(int faces, int numberOfDices = 1,bool display = false, Vector3? basePos = null)
	{
		return cumulatedDices(faces,numberOfDices,0,display,0,basePos);
	}
	public static int cumulatedDices(int faces, int numberOfDices,int bonus,bool display, Vector3? basePos = null)
	{
		return cumulatedDices(faces,numberOfDices,bonus,display,0,basePos);
	}
	public static int cumulatedDices(int faces, int numberOfDices,int bonus,bool display, int cheatMinResult, Vector3? basePos = null)
	{
		int[]results=new int[numberOfDices];
		int sum=0;
		for (int i=0;i<numberOfDices;++i)
		{
			int result = UnityEngine.Random.Range(1, faces + 1);
			// The shown value is floored without the bonus, but the sum floors the die plus bonus.
			// Example: roll 2, bonus 1, floor 4 shows 4 and adds max(3,4) = 4.
			results[i]=Mathf.Max(result,cheatMinResult);
			sum+=Mathf.Max(result+bonus,cheatMinResult);
		}
		if (display && basePos.HasValue)
		{
			DiceUI.singleton.showDiceCumulated(results,basePos.Value);
		}
		return sum;
	}
	public static int cumulatedDicesWithBonus(int faces, int numberOfDices,int bonus,bool display, Vector3? basePos = null)
	{
		int[]results=new int[numberOfDices];
		int sum=0;
		for (int i=0;i<numberOfDices;++i)
		{
			int result = UnityEngine.Random.Range(1, faces + 1);
			results[i]=result;
			sum+=result;
		}
		// Unlike cumulatedDices, the bonus is added once to the total, not once per die.
		sum+=bonus;
		if (display && basePos.HasValue)
		{
			DiceUI.singleton.showDiceCumulated(results,basePos.Value);
		}
		return sum;
	}
	public static int cumulatedMultipliedDices(int faces, int numberOfDices,int multiplier,bool display, Vector3? basePos = null)
	{
		int[]results=new int[numberOfDices];
		int sum=0;
		for (int i=0;i<numberOfDices;++i)
		{
			int result= UnityEngine.Random.Range(1, faces + 1);
			results[i]=result;
			sum+=result;
		}
		// Example: rolls 3 and 4 with multiplier 2 give 14.
		sum*=multiplier;
		if (display && basePos.HasValue)
		{
			DiceUI.singleton.showDiceCumulated(results,basePos.Value);
		}
		return sum;
	}
    public static int multipleSingleTest(int faces, int numberOfDices, int neededResult, bool display = false, Vector3? basePos = null)
    {
        return multipleSingleTest(faces, numberOfDices, neededResult, false, display, 0, basePos);
    }
    public static int multipleSingleTest(int faces, int numberOfDices, int neededResult, bool display,int cheat, Vector3? basePos = null)
    {
        return multipleSingleTest(faces, numberOfDices, neededResult, false, display, cheat, basePos);
    }
    public static int multipleSingleTest(int faces, int numberOfDices, int neededResult, bool reroll, bool display, Vector3? basePos = null)
    {
        return multipleSingleTest(faces, numberOfDices, neededResult, reroll, display, 0, basePos);
    }
    public static int multipleSingleTest(int faces, int numberOfDices, int neededResult, bool reroll, bool display, int cheat, Vector3? basePos = null)
	{
        if (GameManager.singleton != null)
        {
            // Resets the count of sixes so it reflects only this call.
            GameManager.singleton.NumberOfSix = 0;
        }
        int[] results = new int[numberOfDices];
        List<int> rereolled = new List<int>();
		int beatDiceCount=0;
        for (int i = 0; i < numberOfDices; ++i)
		{
            // The first cheat dice roll from neededResult upward, so they always succeed.
            int min = (i < cheat) ? neededResult : 1;
            int max = faces + 1;
			int result = UnityEngine.Random.Range(min,max);

            results[i] = result;
			if (result>=neededResult)
			{
			    beatDiceCount++;
                if (GameManager.singleton != null)
                {
                    // Counts a literal 6, whatever the number of faces.
                    if (result == 6)
                    {
                        GameManager.singleton.NumberOfSix++;
                    }
                }
			}
			else if (reroll)
			{
                // Forced successes on rerolls are counted over the rerolls made so far, not over
                // die positions.
                min = (rereolled.Count < cheat) ? neededResult : 1;
                max = faces + 1;
                int result2 = UnityEngine.Random.Range(min, max);
                rereolled.Add(result2);
                if (result2>=neededResult)
				{
                    beatDiceCount++;
                    if (GameManager.singleton != null)
                    {
                        if (result2 == 6)
                        {
                            GameManager.singleton.NumberOfSix++;
                        }
                    }
                }
				else
				{
					// echec
				}
			}
			else
			{
				// echec
			}
		}
        // Shows the reroll view only when at least one die was rerolled; otherwise it shows the
        // plain throw.
        if (reroll && rereolled.Count > 0 && display && basePos.HasValue)
        {
            DiceUI.singleton.showDiceMultipleRelaunch(results, neededResult, rereolled, basePos.Value);
        }
        else if (display && basePos.HasValue)
		{
			DiceUI.singleton.showDiceMultiple(results,neededResult, basePos.Value);
		}
        // Stats are kept only for shown throws with targets 4 to 6, stored at index 1 to 3 of the
        // four-slot arrays. Only first-throw dice count as thrown, but successes include rerolls.
        if (display && neededResult-3 > 0 && neededResult-3 <= 3)
        {
            // Index 0 is the player who played as originalP1; index 1 is the other.
            int id = (GameManager.singleton.currentPlayer == GameManager.singleton.originalP1) ? 0 : 1;
            GameManager.singleton.statsData.playersData[id].diceThrown[neededResult-3] += numberOfDices;
            GameManager.singleton.statsData.playersData[id].diceSuccesses[neededResult-3] += beatDiceCount;
            if (!PhotonNetwork.offlineMode)
            {
                DiceUI.singleton.ShareDiceStats(id, neededResult-3, numberOfDices, beatDiceCount);
            }
        }
        return beatDiceCount;
	}
}
