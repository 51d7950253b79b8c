/*
 * Keeps one static, process-wide lookup from eTable keys to string pairs. Nothing here reads it.
 * Any code that reads or writes the dictionary shares this single instance.
 */
using UnityEngine;
using System.Collections.Generic;

public static class ParseInfo
{
    /// <summary>
    /// Each of the 18 listed keys maps to exactly two strings. Because the field is public and
    /// mutable, changes made anywhere are seen by every reader. Indexing with an eTable value that
    /// has no entry throws KeyNotFoundException.
    /// </summary>
    public static Dictionary<eTable, string[]> AddressDic = new Dictionary<eTable, string[]>
    {
        {eTable.Index,              new string[]{"400", "1A42"}},
        {eTable.Stage,              new string[]{"76B", "4E0"}},
        {eTable.Showdown,           new string[]{"1874", "2652"}},
        {eTable.Monster,            new string[]{"1A07", "2F1D"}},
        {eTable.Zombie,             new string[]{"29EC", "2B38"}},
        {eTable.BattleFactor,       new string[]{"4EE", "2AF5"}},
        {eTable.BattleFactorGem,    new string[]{"15F6", "6C6"}},
        {eTable.AutoAttackTime,     new string[]{"756", "A62"}},
        {eTable.ProductFactor,      new string[]{"2B0E", "1BB5"}},
        {eTable.ProductAutoFactor,  new string[]{"2525", "34B0"}},
        {eTable.UpgradeChance,      new string[]{"2631", "2943"}},
        {eTable.Dispatch,           new string[]{"3241", "1A41"}},
        {eTable.AccountLevel,       new string[]{"350D", "32F8"}},
        {eTable.CandyShop,          new string[]{"1463", "3440"}},
        {eTable.Achievement,        new string[]{"8EE", "262B"}},
        {eTable.Trait,              new string[]{"30CA", "1BA7"}},
        {eTable.Invention,          new string[]{"29B6", "D0E"}},
        {eTable.Localize,           new string[]{"261C", "201C"}},
    };
}
