/*
 * Plays a scripted demonstration of a store item on an 8x8 grid of tile objects. It lays out
 * locks, blockers and gems from a StoreAnimationInfos setup, optionally runs a fake power usage,
 * then lets a Board find matches, destroys them, drops any special gem and detonates it before
 * clearing the grid. One coroutine drives the sequence and waits by polling allMatchesAreDone,
 * which gem-destruction callbacks set. The static objectsToDestroy list and boardSpaces array are
 * the shared state: createGemAt fills both, destroyGem looks gems up in the list by row and
 * column, and clearBoard empties the list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class StoreBoardAnimation : MonoBehaviour
{
    #region INSPECTOR VARS
    public GameObject tilesParent;
    #endregion

    #region MEMBER VARS
    /// <summary>
    /// For ordinary gems this is keyed by the gem type's asString() text and a random prefab is
    /// picked. For power gems it is keyed by "gemMatch4", "gemMatch5", "gemMatchL", "gemMatchT" or
    /// "gemMatchX", and choosePowerPrefab picks the element.
    /// </summary>
    public PrefabMapping gemMappings;
    /// <summary>
    /// Searched in order by getStoreAnimationBy, so the first setup whose id list contains the
    /// store item id wins.
    /// </summary>
    public StoreAnimationInfos[] storeAnimationSetups;
    /// <summary>
    /// Applied by createGemAt to every ordinary gem except Type1; special gems keep their own
    /// material.
    /// </summary>
    public Material ghostMaterial;
    public GameObject emptyParticleEffect;
    #endregion

    #region PRIVATE MEMBERS
    /// <summary>
    /// Non-null from runAnimation until the sequence ends or is aborted; runAnimation checks it to
    /// decide whether an abort is needed first.
    /// </summary>
    private StoreAnimationInfos currentRunningAnimation = null;
    private Coroutine currentCoroutine;
    private GemType[] currentBoardGemTypes;
    /// <summary>
    /// Polled every 0.1 s by startAnimation. The wait ends as soon as any single destroy callback,
    /// or the tool's onComplete, sets it to true.
    /// </summary>
    private bool allMatchesAreDone = false;
    /// <summary>
    /// These three fields hold the cursor, current width and count of blasted gems that
    /// verticalBlast and nextRow share.
    /// </summary>
    private BoardPosition currentPos;
    private int currentBlastWidth = 1;
    private int currentTilesBlasted = 0;
    /// <summary>
    /// This list is static, so every instance shares it. Each spawned gem object is added here, and
    /// gem lookups by row and column scan it.
    /// </summary>
    public static List<GameObject> objectsToDestroy = new List<GameObject>();
    /// <summary>
    /// This array is static and clearBoard does not reset it, so its entries carry over between
    /// runs. An entry stays null until setupTiles or createGemAt writes it.
    /// </summary>
    public static BoardSpace[] boardSpaces = new BoardSpace[64];
    #endregion

    #region ANIMATION CONTROL
    /// <summary>
    /// A given currentGhost replaces the setup's tool animation for this run only. The original is
    /// kept in backupToolAnimation and put back by clearBoard or by abortCurrentAnimation.
    /// </summary>
    public void runAnimation(string storeItemId, UIFakePowerUsage currentGhost = null)
    {
        var forceEndDelay = 0.0f;

        if (currentRunningAnimation != null)
        {
            abortCurrentAnimation();
            forceEndDelay = 0.75f; // let current animation fade out
        }

        currentRunningAnimation = getStoreAnimationBy(storeItemId);
        if (currentRunningAnimation == null)
        {
            return; // is a powerup animation. handled in UIPowerupBanner_xxx.cs
        }

        if (currentGhost != null)
        {
            currentRunningAnimation.backupToolAnimation = currentRunningAnimation.assignedToolAnimation;
            currentRunningAnimation.assignedToolAnimation = currentGhost;
        }

        currentCoroutine = StartCoroutine(startAnimation(forceEndDelay));
    }

    /// <summary>
    /// Stops the sequence at once and clears the grid. It passes false to clearBoard because the
    /// backup tool is restored here instead, after the substituted tool has been hard-reset.
    /// </summary>
    private void abortCurrentAnimation()
    {
        StopCoroutine(currentCoroutine);
        StartCoroutine(clearBoard(false));

        if (currentRunningAnimation.assignedToolAnimation != null)
        {
            currentRunningAnimation.assignedToolAnimation.hardReset();
        }

        if (currentRunningAnimation.backupToolAnimation != null)
        {
            currentRunningAnimation.assignedToolAnimation = currentRunningAnimation.backupToolAnimation;
        }

        currentRunningAnimation = null;
    }

    /// <summary>
    /// With startDelay 0.75 and no tool or special gem, the timeline is 0.75 s, then 1 s, layout, a
    /// random 0–2 s, 1 s, the match wait, 2 s, 1.2 s, and finally the clear.
    /// </summary>
    private IEnumerator startAnimation(float startDelay)
    {
        yield return new WaitForSeconds(startDelay);

        var tiles = currentRunningAnimation.getTiles();
        var gems = currentRunningAnimation.getGems();

        yield return new WaitForSeconds(1);

        setupTiles(tiles);
        setupGems(gems);

        yield return new WaitForSeconds(UnityEngine.Random.value * 2);

        if ( currentRunningAnimation.isToolAnimation )
        {
            allMatchesAreDone = false;
            runFakePowerAnimation(currentRunningAnimation.assignedToolAnimation, () =>
            {
                allMatchesAreDone = true;
            });
            while (!allMatchesAreDone) { yield return new WaitForSeconds(0.1f); }
        }

        yield return new WaitForSeconds(1);

        allMatchesAreDone = false;
        // When there are no matches, doMatchAnimation sets the flag to true itself, so this loop
        // exits without waiting.
        var matches = doMatchAnimation();
        while (!allMatchesAreDone) { yield return new WaitForSeconds(0.1f); }

        var specialGemWasDropped = showDroppedGems(matches);

        yield return new WaitForSeconds(2);

        if (specialGemWasDropped)
        {
            allMatchesAreDone = false;
            blowUpSpecialGem();
            while (!allMatchesAreDone) { yield return new WaitForSeconds(0.1f); }
        }

        yield return new WaitForSeconds(1.2f);

        // StartCoroutine runs clearBoard up to its first yield right away. Its backup restore
        // therefore sees currentRunningAnimation before it is nulled on the next line.
        StartCoroutine(clearBoard());
        currentRunningAnimation = null;

        yield return null;
    }

    /// <summary>
    /// For i = 10, row is 2 and col is 1, so child 17 is used while boardSpaces[10] is written.
    /// Child order is transposed against the flat layout, but the boardSpaces index equals i. Only
    /// Empty tiles get a BoardSpace here; other cells get one when createGemAt places a gem.
    /// </summary>
    private void setupTiles(TileState[] tiles)
    {
        for(int i = 0; i < tiles.Length; i++)
        {
            var row = i % 8;
            var col = i / 8;
            var tile = tilesParent.transform.GetChild(col + row * 8).gameObject;

            tile.FindChildByName("Lock3").SetActive(tiles[i] == TileState.Caged);
            tile.FindChildByName("Lock2").SetActive(tiles[i] == TileState.Caged2);
            tile.FindChildByName("Lock1").SetActive(tiles[i] == TileState.Caged3);
            tile.FindChildByName("Blocker").SetActive(tiles[i] == TileState.Empty);
            tile.FindChildByName("KeyedLock").SetActive(tiles[i] == TileState.KeyedLock);

            if (tiles[i] == TileState.Empty)
            {
                boardSpaces[row + col * 8] = new BoardSpace(col, row);
            }
        }
    }

    /// <summary>
    /// None entries are skipped. The same transposed child lookup is used, and row is passed as x
    /// and col as y, so createGemAt writes boardSpaces[i].
    /// </summary>
    private void setupGems(GemType[] gems)
    {
        for(int i = 0; i < gems.Length; i++)
        {
            if (gems[i] == GemType.None)
            {
                continue;
            }

            var row = i % 8;
            var col = i / 8;
            var tile = tilesParent.transform.GetChild(col + row * 8).gameObject;
            createGemAt(gems[i], row, col, tile);
        }
    }

    /// <summary>
    /// The tool calls back into destroyGem for each cell it hits, and calls onComplete when it
    /// finishes.
    /// </summary>
    private void runFakePowerAnimation(UIFakePowerUsage animation, Action onComplete = null)
    {
        animation.run(
            onComplete: onComplete,
            destroyGem: (row, column) => destroyGem(row, column)
        );
    }

    /// <summary>
    /// Copies boardSpaces into a fresh Board, with index j + i*8 going to (i, j). Each matched gem
    /// is then destroyed with its Match attached, so the gem's break animation knows its cause.
    /// </summary>
    private Match[] doMatchAnimation()
    {
        var board = new Board(8, 8);
        for (int i = 0; i < 8; i++)
        {
            for (int j = 0; j < 8; j++)
            {
                board.setBoardSpace(boardSpaces[j + i * 8], i, j);
            }
        }

        var matches = board.findMatches(true);

        matches.forEach(match => {
            match.gems.forEach(gem => {
                destroyGem(gem.row, gem.column, match);
            });
        });

        allMatchesAreDone = matches.Count == 0;
        return matches.ToArray();
    }

    /// <summary>
    /// Looks up the first spawned gem at this row and column. Coordinates with no gem, including
    /// off-grid ones from the blast patterns, do nothing. After the break animation the object is
    /// destroyed and the flag is set.
    /// </summary>
    private void destroyGem(int row, int column, Match match = null)
    {
        var go = objectsToDestroy.ToArray().first(otd =>
            otd.GetComponent<UIGem>() != null &&
            otd.GetComponent<UIGem>().row == row &&
            otd.GetComponent<UIGem>().column == column
        );

        if (go == null)
        {
            return;
        }

        var gem = go.GetComponent<UIGem>();
        // A blank Match stands in when a tool or a blast destroys the gem outside any match.
        gem.matchThatDestroyedThisGem = match == null ? new Match() : match;
        gem.doMatchAnimation(GemBreakCause.NormalMatch, () => {
            gem.gameObject.Destroy();
            allMatchesAreDone = true;

            // Remove returns false once destroyAllGems has cleared the list, so no replacement is
            // spawned after the grid is cleared.
            if (objectsToDestroy.Remove(go))
            {
                var g = GemTypeExtensions.random(GemType.RandomAny6);

                if (g == GemType.Type1)
                {
                    g = GemType.Type7;
                }

                // A random replacement appears only where the original layout had a gem, with
                // Type1 swapped for Type7. The first cell of a match that yields a special gem is
                // skipped, because showDroppedGems places the special gem there.
                if (currentRunningAnimation.getGems()[column + row * 8] != GemType.None)
                {
                    if(match == null || match.fromMatch(gem.type) == GemType.None || match.gems[0].row != row || match.gems[0].column != column)
                    {
                        GameObject tile = tilesParent.transform.GetChild(row + column * 8).gameObject;
                        createGemAt(g, column, row, tile);
                    }
                }
            }
        });
    }

    /// <summary>
    /// For each match, fromMatch on the first gem's type gives the special gem it produces; None
    /// means a plain match. The special gem is spawned at that first gem's cell, and the method
    /// returns true if any was spawned.
    /// </summary>
    private bool showDroppedGems(Match[] matches)
    {
        var droppedASpecialGem = false;

        matches.forEach(match =>
        {
            var type = match.fromMatch(match.gems[0].type);
            if (type == GemType.None)
            {
                return;
            }

            createGemAt(type, match.gems[0].column, match.gems[0].row, tilesParent.transform.GetChild(match.gems[0].row + match.gems[0].column * 8).gameObject);
            droppedASpecialGem = true;
        });

        return droppedASpecialGem;
    }

    /// <summary>
    /// For x = 3 and y = 2 this writes boardSpaces[19] and sets the gem's row to 2 and column to 3.
    /// Any earlier BoardSpace at that index is replaced, and the new gem model carries the type for
    /// later match finding.
    /// </summary>
    private void createGemAt(GemType type, int x, int y, GameObject parentTile)
    {
        GameObject[] prefabArray = null;

        if (GemTypeExtensions.isSpecialGem(type))
        {
            prefabArray = new GameObject[] { choosePowerPrefab(type) };
        }
        else
        {
            prefabArray = gemMappings.Dictionary[type.asString()];
        }

        // anyElement picks one prefab at random when a mapping holds several variants.
        GameObject gemToAttach = GameObject.Instantiate(prefabArray.anyElement());
        gemToAttach.transform.SetParent(parentTile.transform, false);
        gemToAttach.transform.localPosition = Vector3.zero;

        // ugly hack to fix blasting animation
        gemToAttach.GetComponentsInChildren<ParticleSystem>().forEach(ps => ps.enableEmission = false);

        parentTile.GetComponent<UITile>().row = y;
        parentTile.GetComponent<UITile>().column = x;

        // The UIGem component is disabled and its tile, position and bomb effect are set here by
        // hand.
        gemToAttach.GetComponent<UIGem>().enabled = false;
        gemToAttach.GetComponent<UIGem>().assignedTile = parentTile.GetComponent<UITile>();
        gemToAttach.GetComponent<UIGem>().assignedTile.assignedBoardSpace = boardSpaces[x + y * 8] = new BoardSpace(y, x);
        gemToAttach.GetComponent<UIGem>().row = y;
        gemToAttach.GetComponent<UIGem>().column = x;
        gemToAttach.GetComponent<UIGem>().m_BombFXPrefab = emptyParticleEffect;

        if (type != GemType.Type1 && !GemTypeExtensions.isSpecialGem(type)) {
            gemToAttach.GetComponentInChildren<MeshRenderer>().material = ghostMaterial;
        }

        boardSpaces[x + y * 8].gem = new Gem(boardSpaces[x + y * 8]);
        boardSpaces[x + y * 8].gem.type = type;
        // Registering the object here is what lets destroyGem, blowUpSpecialGem and destroyAllGems
        // find it.
        objectsToDestroy.Add(gemToAttach);
    }

    /// <summary>
    /// The Match4 variants index the "gemMatch4" array by variant, and the other power gems take
    /// element 0. Any other type returns null.
    /// </summary>
    private GameObject choosePowerPrefab(GemType type)
    {
        GameObject[] prefabArray = null;

        switch(type)
        {
            case GemType.PowerGemMatch4Type1:
                gemMappings.Dictionary.TryGetValue("gemMatch4", out prefabArray);
                return prefabArray[0];
            case GemType.PowerGemMatch4Type2:
                gemMappings.Dictionary.TryGetValue("gemMatch4", out prefabArray);
                return prefabArray[1];
            case GemType.PowerGemMatch4Type3:
                gemMappings.Dictionary.TryGetValue("gemMatch4", out prefabArray);
                return prefabArray[2];
            case GemType.PowerGemMatch4Type4:
                gemMappings.Dictionary.TryGetValue("gemMatch4", out prefabArray);
                return prefabArray[3];
            case GemType.PowerGemMatch4Type5:
                gemMappings.Dictionary.TryGetValue("gemMatch4", out prefabArray);
                return prefabArray[4];
            case GemType.PowerGemMatch4Type6:
                gemMappings.Dictionary.TryGetValue("gemMatch4", out prefabArray);
                return prefabArray[5];
            case GemType.PowerGemMatch4Type7:
                gemMappings.Dictionary.TryGetValue("gemMatch4", out prefabArray);
                return prefabArray[5];
            case GemType.PowerGemMatch5:
                gemMappings.Dictionary.TryGetValue("gemMatch5", out prefabArray);
                return prefabArray[0];
            case GemType.PowerGemMatchL:
                gemMappings.Dictionary.TryGetValue("gemMatchL", out prefabArray);
                return prefabArray[0];
            case GemType.PowerGemMatchT:
                gemMappings.Dictionary.TryGetValue("gemMatchT", out prefabArray);
                return prefabArray[0];
            case GemType.PowerGemMatchX:
                gemMappings.Dictionary.TryGetValue("gemMatchX", out prefabArray);
                return prefabArray[0];
            default:
                return null;
        }
    }

    /// <summary>
    /// Each spawned special gem destroys its pattern and then itself. T clears its row and column,
    /// L its row, and X the four diagonals. Match5 clears every Type3 gem. Match4 clears a plus
    /// shape, widened to 3x3 when the setup applies to the m4 bomb upgrade item.
    /// </summary>
    private void blowUpSpecialGem()
    {
        objectsToDestroy.forEach(obj =>
        {
            var gem = obj.GetComponent<UIGem>();
            if (gem == null || !GemTypeExtensions.isSpecialGem(gem.type))
            {
                return;
            }

            if (gem.type == GemType.PowerGemMatchT)
            {
                var match = new Match();
                for (int i = 0; i < 8; i++)
                {
                    match.gems.Add(new Gem(gem.column, i));
                    match.gems.Add(new Gem(i, gem.row));
                }

                for (int i = 0; i < 8; i++)
                {
                    destroyGem(gem.row, i, match);
                    destroyGem(i, gem.column, match);
                }
            }
            else if (gem.type == GemType.PowerGemMatchL)
            {
                var match = new Match();
                for (int i = 0; i < 8; i++)
                {
                    match.gems.Add(new Gem(i, gem.row));
                }

                for (int i = 0; i < 8; i++)
                {
                    destroyGem(gem.row, i, match);
                }
            }
            else if (gem.type == GemType.PowerGemMatchX)
            {
                for (int i = 0; i < 8; i++)
                {
                    // With i = 0 all four calls target the gem's own cell, and offsets past the
                    // grid edge find no gem.
                    destroyGem(gem.row - i, gem.column - i);
                    destroyGem(gem.row - i, gem.column + i);
                    destroyGem(gem.row + i, gem.column - i);
                    destroyGem(gem.row + i, gem.column + i);
                }
            }
            else if (gem.type == GemType.PowerGemMatch5)
            {
                var match = new Match();
                for (int i = 0; i < 64; i++)
                {
                    match.gems.Add(new Gem(i % 8, i / 8));
                }

                // A snapshot is taken so the loop works from the gems present when the blast
                // starts.
                var spawned = objectsToDestroy.ToArray();
                for (int i = 0; i < spawned.Length; i++)
                {
                    // Reads every spawned object and uses the gem's own row and column.
                    var objToDestroy = spawned[i];
                    var g = objToDestroy.GetComponent<UIGem>();
                    if (g == null || g.type != GemType.Type3)
                    {
                        continue;
                    }

                    g.matchThatDestroyedThisGem = match;
                    destroyGem(g.row, g.column, match);
                }
            }
            else if (gem.type.isMatch4Gem())
            {
                var match = new Match();
                match.gems.Add(new Gem(gem.column - 1, gem.row));
                match.gems.Add(new Gem(gem.column + 1, gem.row));
                match.gems.Add(new Gem(gem.column, gem.row - 1));
                match.gems.Add(new Gem(gem.column, gem.row + 1));
                match.gems.Add(new Gem(gem.column, gem.row));

                if (currentRunningAnimation.applicableToStoreItemIds.contains("@game.store.m4bombUpgrade1.name@"))
                {
                    match.gems.Add(new Gem(gem.column - 1, gem.row - 1));
                    match.gems.Add(new Gem(gem.column - 1, gem.row + 1));
                    match.gems.Add(new Gem(gem.column + 1, gem.row - 1));
                    match.gems.Add(new Gem(gem.column + 1, gem.row + 1));
                }

                match.gems.forEach(g => {
                    destroyGem(g.row, g.column, match);
                });
            }

            // Destroys the special gem itself, without a match; if a pattern above already removed
            // it from the list, this does nothing.
            destroyGem(gem.row, gem.column);
        });
    }

    /// <summary>
    /// Sweeps one row at a time from currentPos and widens by one cell per row. It reverses at the
    /// top or bottom edge and shifts left at random, until 8 gems are blasted. Widths 1, 2 and 3
    /// blast at most 6 gems, so the fourth row stops after 2 more.
    /// </summary>
    private void verticalBlast(Direction direction)
    {
        while (currentTilesBlasted < 8)
        {
            nextRow();
            currentBlastWidth++;

            if (direction == Direction.Up)
            {
                currentPos.row--;
                if (currentPos.row < 0)
                {
                    currentPos.row++;
                    direction = direction.Opposite();
                }
            }
            else
            {
                currentPos.row++;
                if (currentPos.row >= 8)
                {
                    currentPos.row--;
                    direction = direction.Opposite();
                }
            }

            if (UnityEngine.Random.value > 0.5f)
            {
                currentPos.column--;
            }
        }
    }

    /// <summary>
    /// Scans currentBlastWidth cells to the right of currentPos.column. Only cells that hold a gem
    /// count toward the limit of 8.
    /// </summary>
    private void nextRow()
    {
        for (int i = 0; i < currentBlastWidth; i++)
        {
            var go = objectsToDestroy.ToArray().first(otd =>
                otd.GetComponent<UIGem>() != null &&
                otd.GetComponent<UIGem>().row == currentPos.row &&
                otd.GetComponent<UIGem>().column == currentPos.column + i
            );

            if (go == null)
            {
                continue;
            }

            go.GetComponent<UIGem>().doMatchAnimation(GemBreakCause.NormalMatch, () => {
                allMatchesAreDone = true;
            });

            currentTilesBlasted++;
            if (currentTilesBlasted >= 8)
            {
                break;
            }
        }
    }
    #endregion

    #region CLEANUP
    /// <summary>
    /// Breaks every gem, hides every overlay and plays the "heal" trigger on each tile. It restores
    /// the backup tool unless reassignBackup is false.
    /// </summary>
    private IEnumerator clearBoard(bool reassignBackup = true)
    {
        destroyAllGems();
        hideAllLocks();
        flipAllTilesToSilver();
        if (reassignBackup && currentRunningAnimation.backupToolAnimation != null)
        {
            currentRunningAnimation.assignedToolAnimation = currentRunningAnimation.backupToolAnimation;
        }

        yield return null;
    }

    /// <summary>
    /// The list is cleared at once, while the objects are destroyed later in their animation
    /// callbacks. The null check skips entries that are already destroyed.
    /// </summary>
    private void destroyAllGems()
    {
        objectsToDestroy.forEach(go =>
        {
            if (go != null)
            {
                go.GetComponent<UIGem>().doMatchAnimation(GemBreakCause.NormalMatch, () =>
                {
                    go.Destroy();
                });
            }
        });
        objectsToDestroy.Clear();
    }

    private void hideAllLocks()
    {
        for (int i = 0; i < tilesParent.transform.childCount; i++)
        {
            GameObject item = tilesParent.transform.GetChild(i).gameObject;
            item.FindChildByName("Lock3").SetActive(false);
            item.FindChildByName("Lock2").SetActive(false);
            item.FindChildByName("Lock1").SetActive(false);
            item.FindChildByName("Blocker").SetActive(false);
            item.FindChildByName("KeyedLock").SetActive(false);
        }
    }

    private void flipAllTilesToSilver()
    {
        for (int i = 0; i < tilesParent.transform.childCount; i++)
        {
            GameObject item = tilesParent.transform.GetChild(i).gameObject;
            item.gameObject.FindChildByName("Tile_Anim").GetComponent<Animator>().SetTrigger("heal");
        }
    }
    #endregion

    #region EXTENSION
    /// <summary>
    /// A null result means no setup matches the id, which runAnimation treats as handled elsewhere.
    /// </summary>
    private StoreAnimationInfos getStoreAnimationBy(string storeItemId)
    {
        foreach (StoreAnimationInfos animationInfo in storeAnimationSetups)
        {
            if (animationInfo.applicableToStoreItemIds.first(e => e == storeItemId) != null)
            {
                return animationInfo;
            }
        }
        return null;
    }
    #endregion
}
