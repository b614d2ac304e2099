/*
 * Drives a mock store board that shows which powers are unlocked and previews the power offered by
 * the selected store item. Start configures and loads PowerManager, then updatePowers shows or
 * hides each power's board object by lock state and replays the last store selection.
 * onActiveStoreItemChange first clears the previous preview, then picks the group's first unbought
 * item. For an unlock-power item it either clones the locked power's object with ghostMaterial or
 * turns on its selection effect. setupPowerPresentation then wires up the ghost's UIFakePowerUsage
 * and schedules a short delayed tween that asks storeBoardAnimations to play.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class UIFakeBoard : MonoBehaviour {

	public MainGameScreen.PowerUpObjects[] powerups;
	public MainGameScreen.PowerUpObjects[] selectedItemEffects;
	public MainGameScreen.PowerUpObjects[] powerUpEffects;
	public GamePlayProperties gamePlayProperties;
	public Material ghostMaterial;
	public UIBoardSelector ghostSelector;
	public StoreBoardAnimation storeBoardAnimations;

	[System.NonSerialized] float cooldownBeforePowerPresentationStart = .8f;

	GameObject currentEffect;
	GameObject currentGhost;
	StoreItem[] previousGroup;
    List<GameObject> scheduledForDeletion = new List<GameObject>();

    UIFakePowerUsage currentAnimation;
	float currentCooldownValue;
	PowerType currentActivePower;

    void Start() {
        PowerManager.setGamePlayProperties(gamePlayProperties);
        PowerManager.load();
        // updatePowers reads the lock lists from PowerManager, so it runs only after
        // setGamePlayProperties and load.
        updatePowers();
    }

    public void updatePowers() {
        PowerManager.getUnlockedPowers().forEach((unlockedPower) => {
            setPowerVisible(unlockedPower, true);
        });
        PowerManager.getLockedPowers().forEach((lockedPower) => {
            setPowerVisible(lockedPower, false);
        });

        // Replaying previousGroup rebuilds the preview, so a power that has just been unlocked
        // switches from ghost to effect; before any selection previousGroup is null and the call
        // returns early.
        onActiveStoreItemChange(previousGroup);
    }

    /// <summary>
    /// The power name is parsed and matched against powerups; unknown names and entries without obj
    /// are ignored. When a match is found, its powerUpEffects are hidden whatever visible is.
    /// </summary>
    void setPowerVisible(string powerName, bool visible) {
        var powerToChange = powerups.first(po => PowerTypeExtensions.fromName(powerName) == po.power);
        var corespondingEffects = powerUpEffects.filter(po => PowerTypeExtensions.fromName(powerName) == po.power);
        if (powerToChange == null || powerToChange.obj == null)
            return;
        powerToChange.obj.SetActive(visible);

        if (corespondingEffects != null) {
            corespondingEffects.forEach((powerUpObj) => {
                if (powerUpObj.obj != null)
                    powerUpObj.obj.SetActive(false);
            });
        }
    }

    /// <summary>
    /// Id of the pending LeanTween delay; -1 until the first presentation is scheduled.
    /// </summary>
    int runAnimId = -1;
    void Update() {
        if (currentAnimation != null && currentAnimation.isFinished && !UIFakePowerUsage.isAnyRunning && !currentAnimation.alreadyRun && 
            currentCooldownValue <= 0 && MapScreen.Instance.noTutorialsArePlaying() && GameObject.Find ("btnShopToggle").GetComponent<UIShopToggle>().isStoreActive) {
        }
	
        
        currentCooldownValue -= Time.deltaTime;
    }

    public void onActiveStoreItemChange(StoreItem[] storeItemGroup) {
        if (currentEffect != null)
            currentEffect.SetActive(false);
        if (currentGhost != null) {
            currentGhost.Destroy();
            currentGhost = null;
        }
        if (currentAnimation != null)
            currentAnimation.hardReset();

        // Hides the effects of the power from the previous selection before currentActivePower is
        // replaced.
        var settedPowers = powerUpEffects.filter(e => e.power == currentActivePower);
        settedPowers.forEach((e) => {
            if (e.obj != null)
                e.obj.SetActive(false);
        });

        // Stored before the empty checks, so a later updatePowers replays even a null or empty
        // selection.
        previousGroup = storeItemGroup;

        if (storeItemGroup == null || storeItemGroup.Length == 0) {
            return;
        }

        // Only the first unbought item is previewed; if every item is bought, nothing is shown.
        var item = storeItemGroup.first(i => !i.isBought);
        if (item == null) {
            return;
        }

        var storeItemId = item != null ? item.name : string.Empty;

        // This is set for every action type, so non-unlock items still reach
        // setupPowerPresentation with this power.
        currentActivePower = item.storeAction.powerTypeParam;

        if (item.storeAction.storeAction == StoreAction.StoreActionType.UnlockPower) {
            if (PowerManager.isLocked(item.storeAction.powerTypeParam)) {
                var powerType = item.storeAction.powerTypeParam;
                var ghostObject = powerups.first(po => {
                    return po.power == powerType;
                });

                if (ghostObject == null || ghostObject.obj == null)
                    return;

                // worldPositionStays false keeps the original's local transform, so the ghost
                // overlays the hidden locked object; the ghost is destroyed on the next change.
                currentGhost = Instantiate(ghostObject.obj);
                currentGhost.transform.SetParent(ghostObject.obj.transform.parent, false);
                currentGhost.SetActive(true);

                var ghostMeshes = currentGhost.GetComponentsInChildren<MeshRenderer>();
                ghostMeshes.forEach((mr) => mr.material = ghostMaterial);
            }
            else {
                var powerType = item.storeAction.powerTypeParam;
                var particleObject = selectedItemEffects.first(po => {
                    return po.power == powerType;
                });

                if (particleObject == null || particleObject.obj == null)
                    return;

                // This is the scene object itself rather than a copy, so the next change
                // deactivates it instead of destroying it.
                currentEffect = particleObject.obj;
                currentEffect.SetActive(true);
            }
        }
        setupPowerPresentation(currentActivePower, storeItemId);
    }

    void setupPowerPresentation(PowerType p, string storeItemId) {
        if (currentGhost != null) {
            currentAnimation = currentGhost.GetComponent<UIFakePowerUsage>();
            currentAnimation.boardSelector = ghostSelector;
            currentAnimation.alreadyRun = false;
            currentAnimation.isGhostVersion = true;

        }

        // Cancelling the previous tween means rapid selection changes only animate the last
        // selection, 0.2 seconds after it.
        LeanTween.cancel(gameObject, runAnimId);

        runAnimId = LeanTween.value(gameObject, 0f, 1f, 0.2f).setOnComplete(() => {
            // Shop and tutorial state are checked when the tween completes, not when it is
            // scheduled.
            if (MapScreen.Instance.isShop && MapScreen.Instance.noTutorialsArePlaying()) {
                storeBoardAnimations.runAnimation(storeItemId, currentGhost != null ? currentGhost.GetComponent<UIFakePowerUsage>() : null);
            }
        }).id;
    }
}
