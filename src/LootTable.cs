/*
 * Serializable container holding an array of drop table entries.
 */
using System;
using UnityEngine;

[Serializable]
public class LootTable
{
	public DropTableEntry[] dropTableEntries;
}
