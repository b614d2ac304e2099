/*
 * Drives a board power that lifts a square block of tiles and turns it in quarter turns, from a
 * press on the button through choosing the block, dragging it round and snapping it back down.
 * Touch callbacks move the phase field from Initial to Choose to Rotate, but each step forward
 * waits on events: the button asks for activation, then reports the chosen block or angle through
 * NextPowerPhaseEvent and waits for AwaitingNextPowerPhaseEvent before acting. Game, power and
 * interaction events enable, disable, cancel or reset the button. resetPower is the one exit path:
 * it settles tiles and gears by tween and clears all per-use state.
 */
using UnityEngine;

/// <summary>
/// Holds the state of a single use of its powerType and reacts both to touches on the button and to
/// global events from EventController.
/// </summary>
public class UIRotatePowerButton : MonoBehaviour, ITouchable, Listener, AwaitingNextPowerPhaseEventListener, GameLostEventListener, GameStartedEventListener, GameWonEventListener, PowerActivatedEventListener, PowerCancelledEventListener, PowerFinishedEventListener, PowerProgressChangedEventListener, StartRestrictedInteractionEventListener, UserInteractionAcceptedEventListener, UserInteractionRejectedEventListener
{
    /// <summary>
    /// Distance in world units of the two extra probe rays in moveSelectedArea, to the right and
    /// below the inner gear's centre.
    /// </summary>
    const float offset = 80;

    public PowerType powerType;
    public UIProgressBar progressBar;
    public GameObject innerGear;
    public GameObject outerGear;
    public UIBoardSelector boardSelectorPrefab;
    public GameObject[] thingsToHideWhenPowerNotAvailableInLevel;
    /// <summary>
    /// Set by a StartRestrictedInteractionEvent for any rotate power and cleared by the next
    /// accepted or rejected interaction; while set, canBeUsed is true even if the game would not
    /// otherwise allow a power.
    /// </summary>
    bool isAllowedButRestricted;
    float lowerRaiseAnimationTime = 0.3f;

    MainGameScreen game { get { return MainGameScreen.Instance; } }
    
    bool isPowerCurrentlyBeingUsed;
    UIBoardSelector currentlyActiveBoardSelector;
    
    enum UIPowerRotatePhase
    {
        Initial,
        Choose,
        Rotate
    };

    UIPowerRotatePhase phase;
    Vector2 touchStartPosition;
    /// <summary>
    /// Edge length of the square block the power turns; 0 for any power type other than the three
    /// rotate types.
    /// </summary>
    int rotationSize 
    {
        get 
        {
            if (powerType == PowerType.Rotate2) return 2;
            if (powerType == PowerType.Rotate3) return 3;
            if (powerType == PowerType.Rotate4) return 4;
            return 0;
        }
    }

    /// <summary>
    /// Each registration here is undone by unregisterAll in OnDestroy, so a destroyed button no
    /// longer gets events.
    /// </summary>
    public void Start()
    {
        EventController.register<GameStartedEvent>(this);
        EventController.register<GameWonEvent>(this);
        EventController.register<GameLostEvent>(this);
        EventController.register<PowerActivatedEvent>(this);
        EventController.register<PowerCancelledEvent>(this);
        EventController.register<PowerFinishedEvent>(this);
        EventController.register<AwaitingNextPowerPhaseEvent>(this);
        EventController.register<PowerProgressChangedEvent>(this);
        EventController.register<StartRestrictedInteractionEvent>(this);
        EventController.register<UserInteractionAcceptedEvent>(this);
        EventController.register<UserInteractionRejectedEvent>(this);
    }

    public void OnDestroy()
    {
        EventController.unregisterAll(this);
    }

    public bool onTouchBegin(Vector2 pos)
    {
        // During loadout selection the touch is first forwarded as a loadout pick, and the same
        // touch can then still go on to activate the power below.
        if (MainGameScreen.gameState == MainGameScreen.UIGameState.LoadoutSelection)
        {
            MainGameScreen.Instance.onLoadoutClick(powerType);
        }

        if (!canBeUsed) return false;

        touchStartPosition = pos;

        // In Initial the button only asks for activation; the phase changes to Choose only when
        // onPowerActivated gets the matching PowerActivatedEvent. A touch in Choose returns false.
        if (phase == UIPowerRotatePhase.Initial)
        {
            isPowerCurrentlyBeingUsed = false;
            EventController.submitEvent(new ActivatePowerEvent(powerType));
            return true;
        }
        else if (phase == UIPowerRotatePhase.Rotate)
        {
            return doRotationPhase(pos);
        }

        return false;
    }

    bool canBeUsed 
    {
        get 
        {
            // True when restricted use was granted, when the game allows powers and no tutorial is
            // running, or when a use is already under way, so a tutorial starting mid-use does not
            // block the later touches.
            return isAllowedButRestricted || (game.canUsePower && (MainGameScreen.Instance.tutorialToPlay == null || !MainGameScreen.Instance.tutorialToPlay.isCurrentlyRunning())) || phase == UIPowerRotatePhase.Choose || phase == UIPowerRotatePhase.Rotate;
        }
    }

    bool doRotationPhase(Vector2 pos)
    {
        // The rotation root is made once and reused; each drag reparents it to the board, centres
        // it on the lifted block at z 0 and clears its rotation, so angles from getRotation are
        // absolute from the drag start.
        if (rotationRoot == null)
        {
            rotationRoot = new GameObject("RotationRoot");
        }
        rotationRoot.SetActive(true);
        rotationRoot.transform.SetParent(game.board.transform, false);
        rotationRoot.transform.position = new Vector3(currentCenterPoint.x, currentCenterPoint.y, 0);
        rotationRoot.transform.rotation = Quaternion.Euler(Vector3.zero);

        bool succ = beginDragging(pos);
        if (!succ)
        {
            // A press that misses the block cancels the whole power use, not just this drag.
            EventController.submitEvent(new CancelPowerEvent(powerType, false));
        }
        
        return succ;
    }

    public void onTouchMove(Vector2 pos)
    {
        // Moves are ignored until onPowerActivated has marked this button's power as in use.
        if (!isPowerCurrentlyBeingUsed) return;
        if ((phase == UIPowerRotatePhase.Choose)) {
            onTouchMoveForMoveArea(pos);
        }
        if (phase == UIPowerRotatePhase.Rotate)
        {
            onTouchMoveForRotateArea(pos);
        }
    }

    public void onTouchEnd()
    {
        if ((phase == UIPowerRotatePhase.Choose))
        {
            onTouchEndWhileChoosingArea();
        } 
        else if (phase == UIPowerRotatePhase.Rotate)
        {
            // The angle is sent as its nearest quarter turn, inverted: a drag to about 90 degrees
            // is reported as 270 and the reverse.
            EventController.submitEvent(new NextPowerPhaseEvent("rotationChosen", prettifyAngleInverse(currentRotationAngle)));
        }
    }

    void onTouchEndWhileChoosingArea()
    {
        // The block is only accepted if a ray from the inner gear along +z still lands on a board
        // space; otherwise the use is cancelled.
        Vector3 worldCenterPos = innerGear.transform.position;
        Ray ray = new Ray(worldCenterPos, Vector3.forward);
        int x;
        int y;
        Vector3 intersec;
        bool hit = MainGameScreen.Instance.board.RaycastForSpace(ray, out intersec, out x, out y);

        if (!hit)
        {
            EventController.submitEvent(new CancelPowerEvent(powerType, false));
            return;
        }

        // Area.center uses x for columns and y for rows while the board calls take row then
        // column, hence the swap. For a 2×2 block centred at (2.5, 3), x = 3 and y = 2; the
        // fractional v.x moves y to 3, and the midpoint of cells (3,2) and (3,3) is the block
        // centre. An odd block has a whole-number centre, so both corners are the same cell.
        Vector2 v = currentlySelectedArea.center();
        x = (int)v.y;
        y = (int)v.x;

        Vector3 posBottomLeft = MainGameScreen.Instance.board.GetPositionFor(x, y);
        
        if ((int) v.x != v.x) y++;
        if ((int) v.y != v.y) x++;

        Vector3 posTopRight = MainGameScreen.Instance.board.GetPositionFor(x, y);

        // The centre is pulled 100 units toward the viewer along z so the gear sits in front of
        // the tiles it covers.
        currentCenterPoint = ((posBottomLeft + posTopRight) / 2) + new Vector3(0, 0, -100);
        LeanTween.move(innerGear, currentCenterPoint, lowerRaiseAnimationTime)
            .setEase(LeanTweenType.easeInCubic);
 
        EventController.submitEvent(new NextPowerPhaseEvent("areaChosen", currentlySelectedArea));
    }

    void onRotateBarsExtended()
    {
        // Runs only after the host approved the block through the "rotate-rotate" phase.
        if (!chosenAreaApproved) return;
        LeanTween.move(innerGear, currentCenterPoint + new Vector3(0, 0, -300), lowerRaiseAnimationTime).setEase(MainGameScreen.Instance.frontendProperties.bouncingAnimation);
        AudioManager.PlaySfx(AudioClips.TileLift);
        
        MainGameScreen.Instance.board.raiseArea(currentlySelectedArea);
        currentlyActiveBoardSelector.showArrows(powerType);
        // Rotation stays locked until this empty tween ends, 0.2 s after the lift animation would,
        // so dragging cannot turn tiles that are still rising.
        LeanTween.value(gameObject, 0, 1, lowerRaiseAnimationTime + 0.2f).setOnComplete(() =>
            {
                barsExtendedAnimationFinished = true;
            });
    }
    void onTouchMoveForMoveArea(Vector2 pos)
    {
        moveInnerGear(pos);
        moveSelectedArea();
    }

    void moveInnerGear(Vector2 pos)
    {
        // The drag in screen pixels is turned into a world offset and applied to the gear's local
        // x and z, negated, with local y fixed at 150.
        Vector2 diffVec = pos - touchStartPosition;
        diffVec = transformToWorldSpace(diffVec);
        
        innerGear.transform.localPosition = new Vector3(-diffVec.x, 150, -diffVec.y);
    }

    void moveSelectedArea() 
    {
        // The centre ray picks the cell under the gear; the rays shifted right and down tell
        // whether the gear reaches into the next column or row. If the centre hits row 4, column 2
        // and the right probe lands in column 3, y becomes 3 and the block is anchored one column
        // further on.
        Ray ray = new Ray(innerGear.transform.position, Vector3.forward);
        Ray ray1 = new Ray(innerGear.transform.position + new Vector3(offset, 0, 0), Vector3.forward);
        Ray ray2 = new Ray(innerGear.transform.position + new Vector3(0, -offset, 0), Vector3.forward);
        
        int x;
        int y;
        int xEnd;
        int yEnd;
        int xNew;
        int yNew;
        Vector3 intersec;

        bool hit = game.board.RaycastForSpace(ray, out intersec, out x, out y);
        
        if (hit)
        {
            game.board.RaycastForSpace(ray1, out intersec, out xEnd, out yEnd);
            game.board.RaycastForSpace(ray2, out intersec, out xNew, out yNew);
            if (y != yEnd) y++;
            if (x != xNew) x++;
            currentlySelectedArea = Area.quadraticByPosition(y, x, rotationSize);
            currentlyActiveBoardSelector.setNewPos(currentlySelectedArea.startX, currentlySelectedArea.startY);
            currentlyActiveBoardSelector.activate();
        }
        else
        {
            // A miss clears the selection and hides the selector, so lifting the finger over empty
            // space leads to a cancel.
            currentlySelectedArea = null;
            currentlyActiveBoardSelector.deactivate();
        }

    }

    void onTouchMoveForRotateArea(Vector2 screenPos)
    {
        // Rotation stays locked until onRotateBarsExtended's delay has ended.
        if (!barsExtendedAnimationFinished) return;

        Quaternion rot = getRotation(screenPos);

        MainGameScreen.Instance.board.rotateTiles(currentlySelectedArea, rot, rotationRoot);
        // The gear spins about its own y axis opposite to the tiles' z rotation.
        // currentRotationAngle is the z Euler angle, which Unity gives in 0 to 360.
        innerGear.transform.localRotation = Quaternion.Euler(innerGear.transform.rotation.x, -rot.eulerAngles.z, innerGear.transform.rotation.z);
        currentRotationAngle = rot.eulerAngles.z;
    }

    Quaternion getRotation(Vector2 screenPos)
    {
        Vector3 currentRotationPoint;

        // A drag point off the board returns identity, which turns the block back to 0 degrees.
        Ray ray = Camera.main.ScreenPointToRay(screenPos);

        if (!game.board.Raycast(ray, out currentRotationPoint))
        {
            return Quaternion.identity;
        }

        // Both points are flattened to z 0 around the block centre so FromToRotation turns only
        // within the board plane. A drag from (1, 0) to (0, 1) relative to the centre gives 90
        // degrees about z.
        Vector3 center = new Vector3(currentCenterPoint.x, currentCenterPoint.y, 0);
        currentRotationPoint = new Vector3(currentRotationPoint.x, currentRotationPoint.y, 0);
        touchStartDraggingPoint = new Vector3(touchStartDraggingPoint.x, touchStartDraggingPoint.y, 0);
        return Quaternion.FromToRotation(touchStartDraggingPoint - center, currentRotationPoint - center);
    }

    /// <summary>
    /// Board point where the current drag began, set by beginDragging and used as the 0-degree
    /// direction.
    /// </summary>
    Vector3 touchStartDraggingPoint;
    /// <summary>
    /// Tries to register with tiles at the current screen pos. If succeedes, the tiles
    /// are remembered and true is returned.
    /// </summary>
    /// <param name="screenPos"></param>
    /// <returns>true when there is a Tile collider below the current screen pos, false otherwise</returns>
    bool beginDragging(Vector2 screenPos)
    {
        int x = -1;
        int y = -1;

        Vector3 pos = Vector3.zero;

        Ray ray = Camera.main.ScreenPointToRay(screenPos);

        // Check whether the board shal be raycasted against its grid spaces 
        // or intersections
        if (rotationSize % 2 == 0)
        {
            if (!MainGameScreen.Instance.board.RaycastForIntersection(ray, out pos, out x, out y)) return false;
        }
        else
        {
            if (!MainGameScreen.Instance.board.RaycastForSpace(ray, out pos, out x, out y)) return false;
        }

        // The hit may lie up to two cells outside the block on each side; the board's x is
        // compared against the area's Y bounds because the axes are swapped. With startX 3 and
        // endX 5, y from 1 to 7 is accepted.
        if (x < currentlySelectedArea.startY - 2) return false;
        if (x > currentlySelectedArea.endY + 2) return false;
        if (y < currentlySelectedArea.startX - 2) return false;
        if (y > currentlySelectedArea.endX + 2) return false;

        touchStartDraggingPoint = pos;
        return true;
    }

    Vector2 transformToWorldSpace(Vector2 vec)
    {
        // Projects the button to the screen, adds the pixel offset there and maps it back, giving
        // the world offset at the button's depth for that screen movement.
        Vector3 screenPos = Camera.main.WorldToScreenPoint(transform.position);
        Vector3 newPos = Camera.main.ScreenToWorldPoint(screenPos + (Vector3) vec);
        return (Vector2) (newPos - transform.position);
    }

    int prettifyAngleInverse(float angle)
    {
        // Snaps to the nearest quarter turn and mirrors it, mapping 45–135 to 270 and 225–315 to
        // 90. Angles of exactly 45, 135, 225 or 315 match no range and give 0.
        if ((angle > 315) || (angle < 45)) return 0;
        if ((angle > 45) && (angle < 135)) return 270;
        if ((angle > 135) && (angle < 225)) return 180;
        if ((angle > 225) && (angle < 315)) return 90;
        return 0;
    }

    int nextAngle(float angle)
    {
        // Nearest quarter turn for the snap tween. Above 315 it returns 360 rather than 0, so 350
        // tweens forward to 360 instead of back through the whole circle.
        if (angle > 315) return 360;
        if (angle < 45) return 0;
        if ((angle > 45) && (angle < 135)) return 90;
        if ((angle > 135) && (angle < 225)) return 180;
        if ((angle > 225) && (angle < 315)) return 270;
        return 0;
    }

    public void enable(Color color)
    {
        if (thingsToHideWhenPowerNotAvailableInLevel != null)
        {
            foreach (var thingToHide in thingsToHideWhenPowerNotAvailableInLevel)
            {
                // Shows every listed object except one named "AssignedGemEffect", which stays
                // hidden.
                thingToHide.SetActive(thingToHide.name != "AssignedGemEffect");
            }
        }

        LeanTween.value(gameObject, 0, 1, Random.Range(0.2f, 4.0f)).setOnComplete(() =>
        {

        });

        Animator anim = outerGear.GetComponent<Animator>();
        anim.SetBool("isPowerDisabled", false);

        // The bar takes the colour of the gem type this power is linked to on the current board.
        progressBar.color = color;
        progressBar.updateColors(); 

        resetPower();
    }

    public void disable()
    {
        if (thingsToHideWhenPowerNotAvailableInLevel != null)
        {
            foreach (var thingToHide in thingsToHideWhenPowerNotAvailableInLevel)
            {
                thingToHide.SetActive(false);
            }
        }

        Animator anim = outerGear.GetComponent<Animator>();
        anim.SetBool("isPowerDisabled", true);
    }

    public void onGameStarted(GameStartedEvent e)
    {
        // The button is enabled only when the board offers this exact power type; the colour comes
        // from that power's assigned gem type.
        if (e.currentBoard.getPowers().ContainsKey(powerType))
        {
            enable(MainGameScreen.Instance.frontendProperties.colorByGemType(e.currentBoard.getPowers()[powerType].assignedGemType));
        }
        else
        {
            disable();
        }
    }

    GameObject rotationRoot;
    float currentRotationAngle;
    public void onGameWon(GameWonEvent e)
    {
        resetPower();
    }

    public void onGameLost(GameLostEvent e)
    {
        resetPower();
    }

    public void onPowerActivated(PowerActivatedEvent e)
    {
        // Events for other power types are ignored, so past this line the power is always marked
        // in use and the phase is Choose.
        if (e.type != powerType) return;
        isPowerCurrentlyBeingUsed = (e.type == powerType);
        phase = isPowerCurrentlyBeingUsed ? UIPowerRotatePhase.Choose : UIPowerRotatePhase.Initial;
        if (isPowerCurrentlyBeingUsed)
        {
            progressBar.cancelPowerIsReadyEffectAnimations();
        }
        // Ready effects stay off for the whole use; resetPower turns them back on.
        progressBar.doNotShowPowerIsReadyEffects = true;

        AudioManager.PlaySfx(AudioClips.RotateBeingUsed);

        LeanTween.scale(innerGear.FindChildByName("ScalingObject"), new Vector3(1.75f, 1.75f, 1.75f), 0.4f);
    }

    public void onPowerCancelled(PowerCancelledEvent e)
    {
        // Cancel and finish events only reset a button whose own power is in use.
        if (!isPowerCurrentlyBeingUsed || e.type != powerType) return;
        resetPower();
    }

    public void onPowerFinished(PowerFinishedEvent e)
    {
        if (!isPowerCurrentlyBeingUsed || e.type != powerType) return;
        resetPower();
    }


    void resetPower()
    {
        LeanTween.cancel(innerGear);
        // Tested before the phase is cleared at the end of this method. Only a block that was
        // being turned needs snapping back into place.
        if (phase == UIPowerRotatePhase.Rotate)
        {
            // The area is copied because currentlySelectedArea is nulled below, before the tween
            // callbacks that still need it run.
            var tmpCopy = currentlySelectedArea;

            LeanTween.cancel(gameObject);
            // Tweens the block from its current angle to the nearest quarter turn over 0.3 s; e.g.
            // 80 degrees tweens to 90. While the lift is still running, updates change nothing.
            LeanTween.value(gameObject, currentRotationAngle, nextAngle(currentRotationAngle), 0.3f).setEase(MainGameScreen.Instance.frontendProperties.bouncingAnimation).setOnUpdate(a =>
            {
                if (!barsExtendedAnimationFinished) return;
                MainGameScreen.Instance.board.rotateTiles(tmpCopy, Quaternion.Euler(0,0,a), rotationRoot);
                innerGear.transform.localRotation = Quaternion.Euler(0, 360 - a, 0);
            }).setOnComplete(a =>
            {
                // Once snapped, tiles go back to their own parents and drop.
                // PowerCompletedAnimationsEvent follows 1.2 s later, and the gear returns before
                // the bars shrink and get their animators back.
                MainGameScreen.Instance.board.resetParents(tmpCopy);
                MainGameScreen.Instance.board.lowerArea(tmpCopy);
                AudioManager.PlaySfx(AudioClips.TileDrop);
                var bar1 = gameObject.FindChildByName("pCube13");
                var bar2 = gameObject.FindChildByName("pCube14");
                LeanTween.cancel(bar1);
                LeanTween.cancel(bar2);

                LeanTween.value(gameObject, 0.0f, 1.0f, 1.2f).setOnComplete(() =>
                {
                    EventController.submitEvent(new PowerCompletedAnimationsEvent());
                });

                LeanTween.move(innerGear, currentCenterPoint, lowerRaiseAnimationTime).setEase(MainGameScreen.Instance.frontendProperties.bouncingAnimation).setOnComplete
                    (() =>
                    {
                        LeanTween.scale(bar1, new Vector3(1, 1, 1), 0.1f).setEase(LeanTweenType.easeInOutCubic);
                        LeanTween.scale(bar2, new Vector3(1, 1, 1), 0.1f).setEase(LeanTweenType.easeInOutCubic).setOnComplete(() => 
                        {
                            bar1.GetComponent<Animator>().enabled = true;
                            bar2.GetComponent<Animator>().enabled = true;
                            LeanTween.moveLocal(innerGear, Vector3.zero, 0.2f).setEase(LeanTweenType.easeInOutCubic);
                            innerGear.transform.localRotation = Quaternion.Euler(0, 0, 0);
                            progressBar.doNotShowPowerIsReadyEffects = false;
                            progressBar.cancelPowerIsReadyEffectAnimations();
                        });
                    });
            });
        }
        else
        {
            // Without a turn there is nothing to settle: the bars shrink if they were stretched,
            // the gear goes home and completion is reported at once.
            if (barsExtendedAnimationFinished)
            {
                var bar1 = gameObject.FindChildByName("pCube13");
                var bar2 = gameObject.FindChildByName("pCube14");
                LeanTween.cancel(bar1);
                LeanTween.cancel(bar2);
                LeanTween.scale(bar1, new Vector3(1, 1, 1), 0.1f).setEase(LeanTweenType.easeInOutCubic);
                LeanTween.scale(bar2, new Vector3(1, 1, 1), 0.1f).setEase(LeanTweenType.easeInOutCubic);
            }
            LeanTween.moveLocal(innerGear, Vector3.zero, 0.4f).setEase(LeanTweenType.easeInOutCubic).setOnComplete(() =>
            {
                progressBar.doNotShowPowerIsReadyEffects = false;
                progressBar.cancelPowerIsReadyEffectAnimations();
            });
            innerGear.transform.localRotation = Quaternion.Euler(0, 0, 0);

            EventController.submitEvent(new PowerCompletedAnimationsEvent());
        }

        

        if (currentlyActiveBoardSelector != null)
        {
            currentlyActiveBoardSelector.hideArrows(powerType);
            // The selector object is destroyed with a 0.1 s delay and the reference is dropped
            // now, so a new use builds a fresh one in setupAreaSelector.
            Destroy(currentlyActiveBoardSelector.gameObject, 0.1f);
            currentlyActiveBoardSelector = null;
            progressBar.doNotShowPowerIsReadyEffects = false;
            progressBar.cancelPowerIsReadyEffectAnimations();
        }

        if (innerGear.FindChildByName("ScalingObject") != null)
        {
            LeanTween.cancel(innerGear.FindChildByName("ScalingObject"));
            LeanTween.scale(innerGear.FindChildByName("ScalingObject"), Vector3.one, 0.25f);
        }
        
        AudioManager.stop(AudioClips.RotateBeingUsed);

        // Clearing these returns every check in the touch handlers to the Initial state.
        currentlySelectedArea = null;
        isPowerCurrentlyBeingUsed = false;
        chosenAreaApproved = false;
        currentRotationAngle = 0;
        phase = UIPowerRotatePhase.Initial;

    }

    Area currentlySelectedArea;


    Vector3 currentCenterPoint;
    bool chosenAreaApproved;
    bool barsExtendedAnimationFinished;
    public void onAwaitingNextPowerPhase(AwaitingNextPowerPhaseEvent e)
    {
        // The host drives the phases by action string: "rotate-choose" starts block selection and
        // "rotate-rotate" approves the block and unlocks turning.
        if (!isPowerCurrentlyBeingUsed) return;
        if (e.action == "rotate-choose")
        {
            phase = UIPowerRotatePhase.Choose;
            setupAreaSelector();
        }
        else if (e.action == "rotate-rotate")
        {
            chosenAreaApproved = true;
            var bar1 = gameObject.FindChildByName("pCube13");
            var bar2 = gameObject.FindChildByName("pCube14");
            // The bars' animators are switched off so the tweens below control their rotation and
            // scale; resetPower turns them back on.
            bar1.GetComponent<Animator>().enabled = false;
            bar2.GetComponent<Animator>().enabled = false;

            barsExtendedAnimationFinished = false;
            LeanTween.rotateLocal(bar1, new Vector3(0, 0, 0), 0.05f);
            // Bars straighten in 0.05 s and then stretch over 0.15 s; onRotateBarsExtended is
            // called as the stretch starts, not when it ends.
            LeanTween.rotateLocal(bar2, new Vector3(0, 0, 0), 0.05f).setOnComplete(() => 
            {
                LeanTween.scale(bar1, new Vector3(2, 1, 4), 0.15f).setEase(LeanTweenType.easeInOutCubic);
                LeanTween.scale(bar2, new Vector3(4, 1, 2), 0.15f).setEase(LeanTweenType.easeInOutCubic);
                onRotateBarsExtended();
            }
            );

            phase = UIPowerRotatePhase.Rotate;
            // Later touches go straight to this button while the block is being turned.
            MainGameScreen.Instance.setActiveInput(this);
        }
    }

    void setupAreaSelector()
    {
        // A new selector is made for each use, parented to this button, with its root placed at
        // the world origin and sized to the block.
        currentlyActiveBoardSelector = Instantiate(boardSelectorPrefab).GetComponent<UIBoardSelector>();
        currentlyActiveBoardSelector.transform.SetParent(transform, false);
        currentlyActiveBoardSelector.gameObject.FindChildByName("root").transform.position = Vector3.zero;
        currentlyActiveBoardSelector.setDimensions(0, 0, rotationSize, rotationSize);
        
        // It stays hidden until moveSelectedArea finds a block under the gear.
        currentlyActiveBoardSelector.deactivate();
        currentlyActiveBoardSelector.gameObject.SetActive(true);
    }

    public void onPowerProgressChanged(PowerProgressChangedEvent e)
    {
        // Progress from any of the three rotate types is shown, not only this button's powerType.
        if (!(e.type == PowerType.Rotate2 || e.type == PowerType.Rotate3 || e.type == PowerType.Rotate4)) return;
        progressBar.setProgress(e.newProgress, 1.6f);
    }

    public void onStartRestrictedInteraction(StartRestrictedInteractionEvent e)
    {
        // Any rotate type grants restricted use, and both outcome events below clear it whatever
        // power they concern.
        if (e.powerType == PowerType.Rotate2 || e.powerType == PowerType.Rotate3 || e.powerType == PowerType.Rotate4)
        {
            isAllowedButRestricted = true;
        }
    }

    public void onUserInteractionAccepted(UserInteractionAcceptedEvent e)
    {
        isAllowedButRestricted = false;
    }

    public void onUserInteractionRejected(UserInteractionRejectedEvent e)
    {
        isAllowedButRestricted = false;
    }
}

/// <summary>
/// Holds a minimum and maximum move value; marked serializable so Unity can save it as a field in
/// the editor.
/// </summary>
[System.Serializable]
public class MyRect
{
    public int moveMin;
    public int moveMax;
}
