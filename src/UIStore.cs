/*
 * Drives a vertically scrolling store screen. It builds one tile per top-level store item group
 * and lets the player step between groups with the mouse wheel, arrow keys, drags or buttons. It
 * also buys or sells the next tier of the selected group with the wallet's gems. Each move tweens
 * the item container, then updates currentIndex, recomputes currentGroup through
 * updateDetailsPanel, and notifies the fake board, registered callbacks and any waiting tutorial
 * step. Purchases queue a "purchased" notification, which Update plays one at a time as a chain of
 * text fades sharing purchasedNotificationTweenId. Start must run first, because it creates
 * GameController.store and the tiles that the other methods read.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

/// <summary>
/// Implements the drag handler interfaces so that vertical pointer drags step through the groups.
/// </summary>
public class UIStore : MonoBehaviour, IDragHandler, IBeginDragHandler {
	
	public StoreItemEditor storeItems;
	
	public GameObject storeItemPrefab;
    
    public GameObject itemContainer;

    public UIStoreTokenContainer tokenContainer;

    public Text textFieldLongDescription;

    public Text textShortName;

	public Text textWalletLostGems;
	
	public GameObject btnUp;
	
	public GameObject btnDown;
	
	public GameObject walletIcon;

    /// <summary>
    /// Vertical distance in screen pixels that a drag must cover since the last step before OnDrag
    /// moves one group. dragLastPoint is reset at each step, so one long drag can produce several
    /// moves.
    /// </summary>
    public float dragLag = 40f;
	
	public Sprite plusActive;
	
	public Sprite plusInactive;
	
	public Sprite minusActive;
	
	public Sprite minusInactive;
	
	public GameObject wantToPlayTutorialQuestion;
	
	/// <summary>
	/// Index into both sortedStoreItems and items of the group on screen. The clamp in move's
	/// completion keeps it between 0 and items.Length - 1.
	/// </summary>
	private int currentIndex;
	
	private GameObject[] items;
    
    /// <summary>
    /// One representative per group, from getOnlyTopLevelStoreItems. A group is every store item
    /// sharing the representative's orderInStore.
    /// </summary>
    private StoreItem[] sortedStoreItems;
    
    /// <summary>
    /// Tiers of the selected group, refreshed by updateDetailsPanel. The first unbought tier is
    /// treated as the next purchase and the last bought tier as the one to sell.
    /// </summary>
    private StoreItem[] currentGroup;
    
    /// <summary>
    /// Group number a tutorial waits for. move compares currentIndex with this value minus one, so
    /// group 3 matches index 2.
    /// </summary>
    public static int waitForStoreItemSelectedNo = -1;
	
	/// <summary>
	/// Invoked once when the awaited interaction (select, buy or sell) happens. The callback and
	/// its parameter are then cleared and waitForInteraction is reset to PowerActivation.
	/// </summary>
	public static System.Action<AnimationQueueItem> waitInteractionCallback = null;
	
	public static AnimationQueueItem waitInteractionCallbackParam = null;

    public static InteractionType waitForInteraction = InteractionType.PowerActivation;
	
	/// <summary>
	/// Names of bought items whose "purchased" notification has not been shown yet.
	/// </summary>
	private Queue<string> purchasedNotificationQueue = new Queue<string>();
	
	/// <summary>
	/// Id of the running tween in the notification chain, or -1 when none is running. Update only
	/// starts a queued notification while this is -1.
	/// </summary>
	private int purchasedNotificationTweenId = -1;
	
	private List<Action<StoreItem[]>> activeStoreItemGroupChangedCallbacks = new List<Action<StoreItem[]>>();

	/// <summary>
	/// Index into the "Tutorials" level list, chosen in addTokens and loaded by playTutorial.
	/// </summary>
	private int nextTutorialIndex = -1;
    
	// Use this for initialization
	void Start() {
        // The profile index is appended as a suffix, so each profile gets its own store data.
        GameController.store = new Store(storeItems.storeItems, "_profile" + Profiles.currentActiveProfileIndex);

        sortedStoreItems = GameController.store.getOnlyTopLevelStoreItems();
        
		items = new GameObject[sortedStoreItems.Length];
        
		// Tiles are created in sortedStoreItems order, so a tile index equals its group index.
		for (int i = 0; i < items.Length; i++) {
            items[i] = Instantiate(storeItemPrefab);
            items[i].SetActive(true);
            items[i].transform.SetParent(itemContainer.transform, false);

            if (sortedStoreItems[i].icon != null) {
                items[i].FindChildByName("Icon").GetComponent<Image>().sprite = sortedStoreItems[i].icon;
            }
        }
        
        // Items recorded in the static newUnlockedItems are handed to the helper before it
        // refreshes the icons.
        UIStore.newUnlockedItems.ForEach(newUnlockedItem => {
            GetComponent<NewStoreItemsHelper>().addNewUnvisitedStoreItem(newUnlockedItem.name);
        });
        GetComponent<NewStoreItemsHelper>().updateIcons();

		updateStoreItemsLockState();
		
		updateWallet();
		
		// move(0) scrolls nowhere, but its completion still sets currentGroup and fires every
		// notification for the first group.
		move(0);
	}

	// Update is called once per frame
	void Update() {
		if (purchasedNotificationQueue.Count > 0 && purchasedNotificationTweenId == -1) {
			string storeItemId = purchasedNotificationQueue.Dequeue();
			startPurchasedNotificationAnimation(storeItemId);
		}

		// Check if store allows scrolling.
		if (!tutorialIsPlayingAndAllowsScrolling()) {
			return;
		}

		float mouseWheel = Input.GetAxis("Mouse ScrollWheel");
        // The wheel value is reduced to a single step whatever its magnitude. The arrow keys then
        // override it, with Down acting as 1.
        mouseWheel = mouseWheel > 0 ? 1 : mouseWheel < 0 ? -1 : 0;

        if (Input.GetKeyDown(KeyCode.DownArrow)) {
            mouseWheel = 1;
        }
        else if (Input.GetKeyDown(KeyCode.UpArrow)) {
            mouseWheel = -1;
        }

        // scroller accumulates steps while move refuses because the container is still tweening,
        // so quick input is not lost. It resets only once move accepts. The sign flips because a
        // positive move argument goes toward lower indices, so Down (1) calls move(-1), the next
        // group.
        scroller += (int) mouseWheel;
        if (scroller != 0) {
            if (move(-scroller)) {
                scroller = 0;
            }
        }
	}

	/// <summary>
	/// Null callbacks are ignored. The list only grows; each callback gets currentGroup after every
	/// completed move.
	/// </summary>
	public void registerActiveStoreItemGroupChanged(Action<StoreItem[]> callback) {
		if (callback == null) {
			return;
		}

		activeStoreItemGroupChangedCallbacks.Add(callback);
	}

	/**
	 * Store item can be:
	 * 		locked (because another has not been bought) ->
	 * 			should shot lockIcon, not be clickable
	 *		unlocked -> should show nothing
	 * 
	 */
	void updateStoreItemsLockState() {
		// A tile's lock icon is shown when its group has no tier that is both unbought and
		// unlocked, so a fully bought group shows it as well.
		items.forEach((item, index) => {
			StoreItem[] itemsInGroup = storeItems.storeItems.filter(si => {
				return si.orderInStore == sortedStoreItems[index].orderInStore;
			});
			StoreItem first = itemsInGroup.first(si => {
				return !si.isBought && !si.isLocked;
			});
			GameObject lockIcon = item.FindChildByName("LockIcon");
			if (first == null) {
				lockIcon.SetActive(true);
			}
			else {
				lockIcon.SetActive(false);
			}
		});

		updateDetailsPanel();
	}

    public void addTokens() {
		// Buys the first unbought tier, but only if the wallet covers its price. The wallet is
		// charged only when store.buy succeeds.
		StoreItem nextItem = currentGroup.first(item => !item.isBought);
		if (nextItem == null) {
			return;
		}
		if (GameController.player.wallet < nextItem.price) {
			return;
		}

		bool bought = GameController.store.buy(nextItem);
		if (bought) {
			GameController.player.wallet -= nextItem.price;
			nextItem.storeAction.execute();
			purchasedNotificationQueue.Enqueue(nextItem.name);
			AudioManager.PlaySfx(AudioClips.Buy);
			FindObjectOfType<UIFakeBoard>().updatePowers();
			int indexOfLowestBought = -1;
			for (indexOfLowestBought = currentGroup.Length - 1; indexOfLowestBought >= 0; indexOfLowestBought--) {
				if (currentGroup[indexOfLowestBought].isBought) {
					break;
				}
			}
			// Coins fly to the first child whose name starts with "TiersRing".
			Vector3 targetPos = tokenContainer.gameObject.FindChildrenByNameStart("TiersRing")[0].transform.position;

			// A tutorial is offered only for UnlockPower purchases, outside a WaitForBuy tutorial
			// step, and when the power's group tutorial is not marked as played.
			bool shouldAskForTutorial = waitForInteraction != InteractionType.WaitForBuy && 
                                        nextItem.storeAction.storeAction == StoreAction.StoreActionType.UnlockPower &&
                                        !groupTutorialAlreadyDone(nextItem);
			if (shouldAskForTutorial) {
			    // Rotate and slide variants share a tutorial index. Powers not listed leave
			    // nextTutorialIndex unchanged.
			    switch (nextItem.storeAction.powerTypeParam) {
			        case PowerType.Rotate2:
			        case PowerType.Rotate3:
			        case PowerType.Rotate4:
			            nextTutorialIndex = 0;
			            break;
			        
			        case PowerType.SlideRow:
			        case PowerType.SlideColumn:
			            nextTutorialIndex = 1;
			            break;
			        
			        case PowerType.SlidePuzzle:
			            nextTutorialIndex = 2;
			            break;
			        
			        case PowerType.Frenzy:
			            nextTutorialIndex = 3;
			            break;
			        
			        case PowerType.Hammer:
			            nextTutorialIndex = 4;
			            break;
                }
			}
			
			// The tutorial question appears only after the coin animation has finished.
			moveCoins(nextItem, walletIcon.transform.position, targetPos, () => {
			    if (shouldAskForTutorial) {
			        transform.parent.parent.Find("alphaContainer 1").gameObject.SetActive(true);
			        wantToPlayTutorialQuestion.SetActive(true);
			    }
			});
			
			// Last item in a queue. Not nice..
			if (waitForInteraction == InteractionType.WaitForBuy) {
				waitForInteraction = InteractionType.PowerActivation;
				waitInteractionCallback(waitInteractionCallbackParam);
				waitInteractionCallbackParam = null;
				waitInteractionCallback = null;
			}

		}
		updateWallet();
	}
	
	/// <summary>
	/// Looks the power's group up in the per-profile "tutorialAlreadyPlayed" table. A missing row
	/// is inserted as "false", so the first query returns false. Rotate2, Rotate3 and Rotate4 share
	/// "rotateGroup", while unlisted powers such as SlidePuzzle use their enum name. The second
	/// column goes through bool.Parse, so it must hold "true" or "false".
	/// </summary>
	private bool groupTutorialAlreadyDone(StoreItem item) {
        SimpleDB storeDB = new PlayerPrefsSimpleDBImpl();
        storeDB.setDatabase("_profile" + Profiles.currentActiveProfileIndex);
        
        DBTable tutorialTable = storeDB.getTable("tutorialAlreadyPlayed");
        
        string groupName = string.Empty;
        switch(item.storeAction.powerTypeParam) {
            case PowerType.Rotate2:
            case PowerType.Rotate3:
            case PowerType.Rotate4:
                groupName = "rotateGroup";
                break;
            
            case PowerType.SlideRow:
            case PowerType.SlideColumn:
                groupName = "slideGroup";
                break;
            
            case PowerType.Hammer:
                groupName = "hammerGroup";
                break;
            
            case PowerType.Frenzy:
                groupName = "frenzyGroup";
                break;
            
            default:
                groupName = item.storeAction.powerTypeParam.ToString();
                break;
        }
        
        DBRow result = tutorialTable.getRows().first(r => r[0] == groupName);
        if (result == null) {
            tutorialTable.addRow(new string[] {groupName, "false"});
            result = tutorialTable.getRows().first(r => r[0] == groupName);
        }
        
        return bool.Parse(result[1]);
    }
	
	/// <summary>
	/// Spawns one coin clone per gem of the price, each launched 0.1 s after the previous one. For
	/// example, price 3 launches at 0, 0.1 and 0.2 s, and each coin flies for 1 s. Meanwhile the
	/// wallet icon wobbles in looping 0.3 s swings. The loop is cancelled with callOnComplete 0.1 s
	/// after the last launch, which runs one fading swing and then onFinishedCallback.
	/// </summary>
	private void moveCoins(StoreItem nextItem, Vector3 startPos, Vector3 targetPos, Action onFinishedCallback = null) {
        // First is printed last..
        bool firstTime = true;
        
	    // Random direction with radius 4, shared by both wallet swings.
	    Vector3 targetPos1 = UnityEngine.Random.onUnitSphere * 4;
        Vector3 originalPos = walletIcon.transform.position; // Irrelevant for the icon itself.
        LeanTween.value(walletIcon, 0, 1, 0.3f).setLoopClamp().setLoopCount(-1).setOnUpdate((float f) => {
             float swingFactor = swingWithoutFadeOut(f);
             walletIcon.transform.position = originalPos + swingFactor * targetPos1;
         }).setOnComplete(() => {
             // Second swing.
             LeanTween.value(this.gameObject, 0, 1, 0.3f).setOnUpdate((float f) => {
                 float swingFactor = swingWithFadeOut(f);
                 walletIcon.transform.position = originalPos + swingFactor * targetPos1;
             }).setOnComplete(() => {
                 if (onFinishedCallback != null) {
                     onFinishedCallback();
                 }
             });
         });
        
        bool alreadyUpdated = false;
        
        for (int i = 0; i < nextItem.price; i++) {
            
            GameObject go = Instantiate(walletIcon);
            go.transform.SetParent(GameObject.Find("Wallet").transform, false);
            go.transform.position = startPos;
            // A fixed sibling index places the coins at the same point in the Wallet's draw order
            // each time.
            go.transform.SetSiblingIndex(2);
            go.transform.localScale = new Vector3(0.94f, 0.94f, 0.94f);
            
            float wait = i * 0.1f;
            float moveTime = 1f;
            
            int tmpIndex = i;
            LeanTween.value(go, 0, 1, wait).setOnComplete(() => {
                if (tmpIndex == nextItem.price - 1) {
                    LeanTween.value(walletIcon, 0, 1, 0.1f).setOnComplete(() => {
                        // firstTime makes sure the looping wobble is cancelled only once.
                        if (firstTime) {
                            firstTime = false;
                            LeanTween.cancel(walletIcon, true);
                        }
                    });
                }
                
                LeanTween.move(go, targetPos, moveTime).setEase(LeanTweenType.easeInSine).setOnComplete(() => {
                    Vector3 moveTarget = UnityEngine.Random.onUnitSphere * 4;
                    Vector3 original = go.transform.position;
                    // The arrival wobble lasts 0.2 / (price - index) seconds. With price 3, coins
                    // 0, 1 and 2 wobble for about 0.067, 0.1 and 0.2 s.
                    LeanTween.value(go, 0, 1, 0.2f / (nextItem.price - tmpIndex)).setOnUpdate((float f) => {
                        float swingFactor = swingWithFadeOut(f);
                        go.transform.position = original + swingFactor * moveTarget;
                    }).setOnComplete(() => {
                        go.Destroy();
                        // The lock state is refreshed once, when the first coin finishes its
                        // arrival wobble.
                        if (!alreadyUpdated) {
                            updateStoreItemsLockState();
                            alreadyUpdated = true;
                        }
                    });
                });
            });
        }
    }
	
	/// <summary>
	/// One full sine cycle as f goes from 0 to 1. It is 0 at both ends, so the looping tween
	/// restarts without a jump.
	/// </summary>
	private float swingWithoutFadeOut(float f) {
	    return Mathf.Sin(f * Mathf.PI * 2);
	}
	
	/// <summary>
	/// Multiplies the sine by 1 - f², so the amplitude dies out: at f = 0.25 the factor is 1 ×
	/// 0.9375.
	/// </summary>
	private float swingWithFadeOut(float f) {
	    return Mathf.Sin(f * Mathf.PI * 2) * (1 - f / 1 * (f / 1));
	}
	
	public void hidePanel() {
		wantToPlayTutorialQuestion.SetActive(false);
	}
	
	public void playTutorial() {
		GameObject.Find("InkSplash").Destroy();
	
		wantToPlayTutorialQuestion.SetActive(false);

		// The tutorial level is chosen by nextTutorialIndex, which the last qualifying purchase
		// set in addTokens.
		MainGameScreen.currentLevel = LevelManager.loadLevel(LevelManager.getLevelInfo("Tutorials", nextTutorialIndex));
		Application.LoadLevel("MainGame");
	}

    public void subtractTokens() {
		// Sells the last bought tier of the group. On success the price is refunded, the item's
		// action is undone, and coins fly from the ring back to the wallet.
		StoreItem toRemove = currentGroup.last(item => item.isBought);
		
        if (GameController.store.sell(toRemove)) {
			GameController.player.wallet += toRemove.price;
			toRemove.storeAction.undoExecute();
			AudioManager.PlaySfx(AudioClips.Buy);
			FindObjectOfType<UIFakeBoard>().updatePowers();
			int size = currentGroup.Length;
			int index = 0;
			for (index = 0; index < size; index++) {
				if (!currentGroup[index].isBought) {
					break;
				}
			}
			Vector3 startPos = tokenContainer.gameObject.FindChildrenByNameStart("TiersRing")[0].transform.position;
			moveCoins(toRemove, startPos, walletIcon.transform.position);

			// Last item in a queue. Not nice..
			if (waitForInteraction == InteractionType.WaitForSell) {
				waitForInteraction = InteractionType.PowerActivation;
				waitInteractionCallback(waitInteractionCallbackParam);
				waitInteractionCallbackParam = null;
				waitInteractionCallback = null;
			}
		}
		updateWallet();
		// Refreshes the lock icons immediately, unlike buying, which waits for the first coin.
		updateStoreItemsLockState();
    }

    public void updateWallet() {
        textWalletLostGems.text = GameController.player.wallet + string.Empty;
    }
	
	/// <summary>
	/// Returns true only on the shop screen, and then only if no tutorial is playing or the running
	/// tutorial's current item waits for a store item selection.
	/// </summary>
	private bool tutorialIsPlayingAndAllowsScrolling() {
		// If a tutorial is running 'around' this store and allows us to scroll.
		bool allowsScroll = false;
		
		if (!MapScreen.Instance.noTutorialsArePlaying()) {
			UIAnimationQueue running = MapScreen.Instance.tutorials.first(tutorial => tutorial.isCurrentlyRunning());
			if (running != null && running.getCurrentItem() != null) {
				allowsScroll = (running.getCurrentItem().type == AnimationItemType.WaitForInteraction &&
								running.getCurrentItem().waitForInteractionType == InteractionType.WaitForStoreItemSelected);
			}
		}
		
		// If this is not the store, or a tutorial is running that doesn't allow us to scroll, don't scroll.
		if (!MapScreen.Instance.isShop || (!MapScreen.Instance.noTutorialsArePlaying() && allowsScroll != true)) {
			return false;
		}
		return true;
	}

    public void nextItem() {
		if (!tutorialIsPlayingAndAllowsScrolling()) {
			return;
		}
        move(-1);
    }
	
    public void previousItem() {
		if (!tutorialIsPlayingAndAllowsScrolling()) {
			return;
		}
        move(1);
    }
    
    /// <summary>
    /// Finds the group holding the named item, either as its representative or as any tier with the
    /// same orderInStore. An unknown name leaves foundIndex at 0. The result is a relative step: at
    /// index 4 with the item found at 1, move(3) lands on index 1.
    /// </summary>
    public void moveTo(string storeItemId) {
        int foundIndex = 0;
        sortedStoreItems.forEach((elem, index) => {
            if (elem.name == storeItemId) {
                foundIndex = index;
            }
            
            // Allow moving to bought item (not the first of the group of course).
            StoreItem[] sameOrderInStoreItems = storeItems.storeItems.filter(si => si.orderInStore == elem.orderInStore);
            sameOrderInStoreItems.forEach(elem2 => {
                if (elem2.name == storeItemId) {
                    foundIndex = index;
                }
            });
        });
		
		move(currentIndex - foundIndex);
    }
	
	/// <summary>
	/// targetPercentage is the number of groups to move, with positive values toward lower indices.
	/// Every call first cancels the notification chain, restores the text and drops the queued
	/// notifications, even when it then returns false because the container is still tweening.
	/// </summary>
	private bool move(float targetPercentage, bool wrappingAroundEnabled = true) {
        LeanTween.cancel(gameObject, purchasedNotificationTweenId);
        resetTextAlphas();

        purchasedNotificationTweenId = -1;
        purchasedNotificationQueue.Clear();

		if (LeanTween.isTweening(itemContainer)) {
			return false;
		}
		
        // Wrap-around: with 5 groups, move(1) at index 0 becomes move(-4) to reach index 4, and
        // move(-1) at index 4 becomes move(4) to reach index 0. Drags disable wrapping and simply
        // stop at the ends.
        if (currentIndex == 0 && targetPercentage >= 1 || currentIndex == sortedStoreItems.Length - 1 && targetPercentage <= -1) {
        	if (wrappingAroundEnabled) {
	        	AudioManager.PlaySfx(AudioClips.StoreMoveItem);
				move(currentIndex == 0 ? -sortedStoreItems.Length + 1 : sortedStoreItems.Length - 1);
				return true;
    		}
    		else {
    			targetPercentage = 0;
			}
        }
		if (targetPercentage != 0) {
			AudioManager.PlaySfx(AudioClips.StoreMoveItem);
			if (MapScreen.Instance.isShop) {
				MapScreenCameraController.transitionCameraTo(MapScreenCameraController.CameraTargets.Store, 2f);
			}
		}
        
		// The container is animated from 0 to the target offset over 0.215 s. currentIndex changes
		// only on completion, so moveItems offsets from the old index.
		LeanTween.value(itemContainer, 0, targetPercentage, 0.215f).setEase(LeanTweenType.easeInOutSine).setOnUpdate((float v) => {
            moveItems(v);
		}).setOnComplete(() => {
			currentIndex -= (int) targetPercentage;
			// The clamp keeps multi-group jumps inside the tile range.
			currentIndex = Mathf.Clamp(currentIndex, 0, items.Length - 1);
			updateDetailsPanel();
			FindObjectOfType<UIFakeBoard>().onActiveStoreItemChange(currentGroup);
			activeStoreItemGroupChangedCallbacks.ForEach(callback => callback(currentGroup));
			// Resumes a tutorial that waits for the player to reach the group numbered
			// waitForStoreItemSelectedNo.
			if (waitForInteraction == InteractionType.WaitForStoreItemSelected && currentIndex == (waitForStoreItemSelectedNo - 1)) {
				waitForInteraction = InteractionType.PowerActivation;
				waitInteractionCallback(waitInteractionCallbackParam);
				waitInteractionCallbackParam = null;
				waitInteractionCallback = null;
			}
		});
		
		return true;
    }

	private void moveItems(float percentage) {
		// Each group is 400 units tall. At index 2, halfway through a step toward index 1
		// (percentage 0.5), y is (-2 + 0.5) × 400 = -600.
		itemContainer.transform.localPosition = new Vector3(0, (-currentIndex + percentage) * 400, 0);
		int index = 0;
		itemContainer.GetComponentsInChildren<CanvasGroup>().forEach(go => {
			index++;
		});
	}

    public void updateDetailsPanel() {
        // The group is fetched through the orderInStore of the current representative.
        currentGroup = GameController.store.getStoreItemsOfGroup(sortedStoreItems[currentIndex].orderInStore);
        updateTokenContainer();
        showNextItemDetails();
    }
    
    private void showNextItemDetails() {
        StoreItem nextItem = currentGroup.first(item => !item.isBought);

        if (nextItem == null) {
            textShortName.text = Localization.localize("game.store.fullybought");
            textFieldLongDescription.text = string.Empty;
        }
        else {
            // While a notification tween runs, the short name is left alone so the "purchased"
            // text stays visible.
            if (!LeanTween.isTweening(purchasedNotificationTweenId)) {
                textShortName.text = Localization.localize(nextItem.name);
            }            
            textFieldLongDescription.text = Localization.localize(nextItem.textualDescription);
        }
    }

    private void updateTokenContainer() {
        // Next purchasable tier is the first that is unbought and unlocked. For example, 3 tiers
        // with the first bought and the second locked give nextItem null. That yields next-locked
        // true, cost -1, tier 1, an active minus button and an inactive plus button.
        StoreItem nextItem = currentGroup.first(item => !item.isBought && !item.isLocked);
        StoreItem lastItemBought = currentGroup.last(item => item.isBought);

        // Count bought items.
        int boughtCount = currentGroup.reduce((total, item) => {
            if (item.isBought) {
                return total + 1;
            }
            else {
                return total;
            }
        }, 0);

        // Amount of tiers in this group.
        tokenContainer.setAmountOfTiers(currentGroup.Length);
        
        // Is the next tier not unlocked yet?
        tokenContainer.setNextIsLocked(nextItem == null);
        
        // Show infinity icon on 'other end' if there are no more bought items.
        tokenContainer.setNoNextItem((boughtCount >= currentGroup.Length));
        
        // How much does the next thingy cost? -1 = none.
        tokenContainer.setNextItemCosts(nextItem != null ? nextItem.price : -1);
        
        // How many items are bought, 0 is none, > 0 is some.
        tokenContainer.animateToTier(boughtCount);
        
        // minus button is active if an item of the group has been bought.
        Sprite minusButtonSprite = (lastItemBought != null) ? minusActive : minusInactive;
        
        // plus button can be active or inactive, depends if next item is available (next item != null).
        Sprite plusButtonSprite = (nextItem == null || GameController.player.wallet < nextItem.price) ? plusInactive : plusActive;
        tokenContainer.gameObject.FindChildByName("MinusButton").GetComponent<Image>().sprite = minusButtonSprite;
        tokenContainer.gameObject.FindChildByName("PlusButton").GetComponent<Image>().sprite = plusButtonSprite;
    }

	public void debugUnlockAll() {
		GameController.store.unlockAll();
		updateStoreItemsLockState();
	}
	
	public void debugLockAll() {
		GameController.store.lockAll();
		updateStoreItemsLockState();
	}
	
	/// <summary>
	/// Adds gems, then refreshes the details so the plus button reflects the new balance.
	/// </summary>
	public void debugGiveXGems(int gemAmount) {
		GameController.player.wallet += gemAmount;
		updateWallet();
		updateDetailsPanel();
	}
	
	public void debugUnlockCurrent() {
		// Unlocks the representative if it is locked, otherwise the first locked tier of the
		// current group.
		if (sortedStoreItems[currentIndex].isLocked) {
            GameController.store.unlockStoreItem(sortedStoreItems[currentIndex], true);
        }
        else {
            // Unlock the first locked item of the group.
            for (int i = 0; i < currentGroup.Length; i++) {
                if (currentGroup[i].isLocked) {
                    GameController.store.unlockStoreItem(currentGroup[i], true);
                    break;
                }
            }
        }
		updateStoreItemsLockState();
	}

	public void clearAllNewItemIcons() {
		items.forEach(item => {
			GameObject icon = item.FindChildByName("NewItem");
			icon.SetActive(false);
			// Alpha is reset to 1 so that a later show after a fade-out appears fully opaque.
			icon.GetComponent<Image>().color = icon.GetComponent<Image>().color.withAlpha(1);
		});
	}
	
	public void setNewItemIcon(string storeItemId, bool visible) {
		GameObject icon = findAssignedNewStoreItemIcon(storeItemId);
        if (icon == null) {
            return;
        }
        
		if (visible) {
			icon.SetActive(true);
		}
		else {
			// Hiding fades the alpha from 1 to 0 over 2 s before deactivating. Showing only
			// activates the icon.
			LeanTween.value(icon, 1, 0, 2).setEase(LeanTweenType.easeInSine).setOnUpdate((float f) => {
				icon.GetComponent<Image>().color = icon.GetComponent<Image>().color.withAlpha(f);
			}).setOnComplete(() => {
				icon.SetActive(false);
			});
		}
	}
	
	/// <summary>
	/// Returns the NewItem child of the tile whose group shares the item's orderInStore, or null
	/// with a warning if the name is unknown.
	/// </summary>
	private GameObject findAssignedNewStoreItemIcon(string storeItemId) {
		// We need to add the new item icon to the one which has correct orderInStore (first of fixed icons).
		StoreItem fsi = storeItems.storeItems.first(sI => sI.name == storeItemId);
		if (fsi == null) {
			Debug.LogWarning("Unknown store item unlocked: '" + storeItemId + "'");
            return null;
		}
		
		int correctIndex = -1;
		sortedStoreItems.forEach((ssi, index) => {
			if (ssi.orderInStore == fsi.orderInStore) {
				correctIndex = index;
			}
		});

		return items[correctIndex].FindChildByName("NewItem");
	}

	/**
	 * show purchase notification, wait a little, change back to former text
	 */
	private void startPurchasedNotificationAnimation(string storeItemId) {
		string purchasedText = Localization.localize("game.store.purchased");
		// The "{{x}}" placeholder is replaced by the localized item name.
		purchasedText = purchasedText.Replace("{{x}}", Localization.localize(storeItemId));
		// Chain: fade out both texts, fade in the purchased text on the name field, hold 0.7 s,
		// fade out the name, restore the details, fade both in, then clear the id and start the
		// next queued notification. Each step stores its tween id so move can cancel whichever
		// step is running.
		fadeTextOut(true, () => {
			fadeTextIn(purchasedText, false, () => {
				delay(0.7f, () => {
					fadeTextOut(false, () => {
						showNextItemDetails();
						fadeTextIn(null, true, () => {
							purchasedNotificationTweenId = -1;
							// Has greater priority than move from one page to another (else first).
							if (purchasedNotificationQueue.Count > 0) {
								string newStoreItemId = purchasedNotificationQueue.Dequeue();
								startPurchasedNotificationAnimation(newStoreItemId);
							}
						});
					});
				});
			});
		});
	}
	
	private void fadeTextOut(bool both, System.Action onComplete) {
		float time = 0.66f;
		// Fades the short name, and with both also the description, from alpha 1 to 0 in 0.66 s.
		purchasedNotificationTweenId = LeanTween.value(this.gameObject, 1, 0, time).setEase(LeanTweenType.easeInOutSine).setOnUpdate((float f) => {
			textShortName.color = textShortName.color.withAlpha(f);
			if (both) {
				textFieldLongDescription.color = textFieldLongDescription.color.withAlpha(f);
			}
		}).setOnComplete(() => {
			if (onComplete != null) {
				onComplete();
			}
		}).id;
	}
	
	private void fadeTextIn(string text, bool both, System.Action onComplete) {
		if (text != null) {
			textShortName.text = text;
		}
		float time = 0.66f;
		// The text is reapplied on every update, so a showNextItemDetails call during the fade
		// does not replace it.
		purchasedNotificationTweenId = LeanTween.value(this.gameObject, 0, 1, time).setEase(LeanTweenType.easeInOutSine).setOnUpdate((float f) => {
			if (text != null) {
				textShortName.text = text;
			}
			textShortName.color = textShortName.color.withAlpha(f);
			if (both) {
				textFieldLongDescription.color = textFieldLongDescription.color.withAlpha(f);
			}
		}).setOnComplete(() => {
			if (onComplete != null) {
				onComplete();
			}
		}).id;
	}
	
	private void delay(float seconds, System.Action onComplete) {
		// An empty value tween used as a timer, so its id can be cancelled like the fades.
		purchasedNotificationTweenId = LeanTween.value(this.gameObject, 0, 1, seconds).setOnComplete(() => {
			if (onComplete != null) {
				onComplete();
			}
		}).id;
	}
	
	/// <summary>
	/// Makes sure a cancelled notification never leaves the texts transparent, and puts the current
	/// tier's details back.
	/// </summary>
	private void resetTextAlphas() {
		textShortName.color = textShortName.color.withAlpha(1);
		textFieldLongDescription.color = textFieldLongDescription.color.withAlpha(1);
		showNextItemDetails();
	}

    /// <summary>
    /// Marks the pointer input as a drag so the map ignores it as a tap. Every dragLag pixels the
    /// view moves one group: an upward drag (positive diff) calls move(1), toward lower indices,
    /// with wrapping off.
    /// </summary>
    public void OnDrag(PointerEventData eventData) {
        MapScreen.Instance.setIgnoreThisTap();

        float diff = eventData.position.y - dragLastPoint;
        if (Mathf.Abs(diff) > dragLag) {
            dragLastPoint = eventData.position.y;
            move(Mathf.Sign(diff), false);
        }
    }

    public void OnBeginDrag(PointerEventData eventData) {
        MapScreen.Instance.setIgnoreThisTap();

        dragLastPoint = eventData.position.y;
    }

	private float dragLastPoint;
	private int scroller;
	/// <summary>
	/// Read and forwarded to NewStoreItemsHelper in Start.
	/// </summary>
	public static List<StoreItem> newUnlockedItems = new List<StoreItem>();
}
