/*
 * Checks two helpers: a random index picker that must return distinct indices below the given
 * length, capped by that length, and a pool that hands a despawned copy back before cloning the
 * prefab again. The tests share static scene, pool and settings state.
 */
using System.Linq;
using OracleUtility;
using UnityEngine;
using Xunit;

// The tests share the engine stand-in's statics (the scene, the pool, the settings).
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class RulesTests
{
    [Fact]
    public void GenerateRandomListGivesDistinctIndicesBelowTheLengthAndNoMoreThanTheFeedHolds()
    {
        Utils utils = new GameObject("Utils").AddComponent<Utils>();

        int[] sample = utils.GenerateRandomList(30, 25);
        Assert.Equal(25, sample.Distinct().Count());
        Assert.All(sample, index => Assert.InRange(index, 0, 29));

        // With a length of 10 and a request for 25, each of the ten indices comes back exactly
        // once, so the count is capped by the length.
        Assert.Equal(Enumerable.Range(0, 10), utils.GenerateRandomList(10, 25).OrderBy(index => index));
        Assert.Empty(utils.GenerateRandomList(0, 25));
    }

    [Fact]
    public void SpawnHandsBackWhatDespawnPutBackElseANewCopy()
    {
        var prefab = new GameObject("tile");
        prefab.SetActive(false);

        GameObject first = ObjectPooling.Spawn(prefab, new Vector3(), Quaternion.identity);
        Assert.NotSame(prefab, first);
        Assert.True(first.activeSelf);

        ObjectPooling.Despawn(first);
        Assert.False(first.activeSelf);
        GameObject again = ObjectPooling.Spawn(prefab, new Vector3(), Quaternion.identity);
        Assert.Same(first, again);
        Assert.True(again.activeSelf);

        // The pool's only copy is already out again, so a third spawn must make a new clone.
        Assert.NotSame(first, ObjectPooling.Spawn(prefab, new Vector3(), Quaternion.identity));
    }
}
