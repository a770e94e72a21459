/*
 * Lets a monster card on the compound screen be dragged between the shop, a twelve-slot bag shown
 * six at a time, two compound slots and four team slots, or dropped on the sale area.
 * OnPointerDown lifts the card into a cache parent and shows its details. OnDrag records in
 * wantSell whether the pointer is near the sale area. OnDragEnd then either sells the card, snaps
 * it to a slot within attractDistance, or sends it back to its previous parent. Slot contents
 * persist as character id strings under the PlayerPrefs keys Bag_1..Bag_12, Compound_1..2 and
 * Team_1..4, and each drop ends by refreshing the compound preview and saving the team.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.Events;

using ZendaRa;
using ZendaRa.StrategyGameKit;
public class MonsterItem : DragableGameObject
{

    /// <summary>
    /// Reference point for the shop-point snap in OnDragEnd: its screen position is subtracted from
    /// the shop point's screen position to get a local offset.
    /// </summary>
    public Transform selfTransform;
	/// <summary>
	/// Pixel radius in screen space: a shop, bag, compound or team point accepts the drop only when
	/// the pointer is closer than 130 pixels to that point's screen position.
	/// </summary>
	private float attractDistance = 130;
	/// <summary>
	/// Character id written into the slot keys; for a shop card it is replaced by the id
	/// AddCharacter returns when the card is bought.
	/// </summary>
	public string id;
    private bool returnSelfPos = false;
	public bool isShopMoster=false;
	public int inShopIndex = 0;
	public bool isTeamMoster = false;
	public int inTeamIndex = 0;
	public bool isCompoundMonster = false;
	public int inCompoundIndex = 0;
	public bool isBagMonster = false;
	/// <summary>
	/// Absolute bag slot from 0 to 11 across both bag tabs; the on-screen point is inBagIndex % 6,
	/// so 8 is point 2 on tab 1.
	/// </summary>
	public int inBagIndex = 0;
	/// <summary>
	/// Reset to zero on every pointer down, so a returned card lands on its parent point's origin.
	/// </summary>
	private Vector3 lastTimePosition;
	/// <summary>
	/// Set by SitDown to the moved card's id when that id was found in some slot, and read by
	/// ReplaceId to put the displaced card into the slot the moved card left.
	/// </summary>
	private string oldId;
	/// <summary>
	/// Snapshot of all 18 slot keys taken by SitDown; ReplaceId relies on it keeping the same order
	/// and on SitDown having run first.
	/// </summary>
	private string[] characterIdArray;
	/// <summary>
	/// Computed on every OnDrag frame and read once in OnDragEnd to choose between selling and
	/// placing.
	/// </summary>
	private bool wantSell = false;
	private bool poor = false;
	/// <summary>
	/// One-shot flag: set on pointer down and cleared after the first dragging frame, so
	/// RefreshLight(true, ...) runs once per drag.
	/// </summary>
	private bool refreshLight=false;
    /// <summary>
    /// Button callbacks for the not-enough-gold dialog pushed by ShowBuyCoinView.
    /// </summary>
    public UnityAction confirmEvent;
    public UnityAction cancelEvent;
    /// <summary>
    /// True when the press started with more than one touch; it then blocks the drag, sell and
    /// placement logic until the next press.
    /// </summary>
    public bool noPomission = false;

    /// <summary>
    /// Adding the handlers here and removing them in OnDisable keeps each one attached once per
    /// enable cycle, so repeated enables do not stack duplicate calls.
    /// </summary>
    private void OnEnable()
    {
        confirmEvent += BuyCoin;
        cancelEvent += CancelCallBack;
    }

    private void OnDisable()
    {
        confirmEvent -= BuyCoin;
        cancelEvent -= CancelCallBack;
    }

    /// <summary>
    /// Marks the coin view as entered for lack of coins, then opens it.
    /// </summary>
    private void BuyCoin()
    {
        HomeSceneManager.Instance.lastViewEnterType = LastViewEnterType.NoCoin;
        ContextManager.Instance.Push(new BuyCoinContext());
    }
    /// <summary>
    /// Closes the top context, which is the dialog pushed by ShowBuyCoinView.
    /// </summary>
    private void CancelCallBack()
    {
        ContextManager.Instance.Pop();
    }
	/// <summary>
	/// Runs per drag frame; does nothing while noPomission is set.
	/// </summary>
	public override void OnDrag (PointerEventData eventData)
	{
		if (!noPomission) {
			base.OnDrag (eventData);
			// Highlights run only once the base class reports a real drag, not on the first frames
			// of a press.
			if(dragState==DragState.DRAGGING ){
				if(isShopMoster){
					CompoundView.Instance.RecoveColor (inShopIndex);
				}
				// Passes the card's source region so CompoundView can light the targets; shop
				// cards pass NONE and -1.
				if(refreshLight){
					if(isTeamMoster){
						CompoundView.Instance.RefreshLight(true,BelongTo.COMBAT_TEAM,inTeamIndex);
					}
					if(isBagMonster){
						// RefreshLight takes a tab-relative bag index: inBagIndex 9 on tab 1 gives
						// 9 - 6 = 3.
						CompoundView.Instance.RefreshLight(true,BelongTo.BAG,inBagIndex-CompoundView.Instance.bagTapIndex*6);
					}
					if(isShopMoster){
						CompoundView.Instance.RefreshLight(true,BelongTo.NONE,-1);
					}
					if(isCompoundMonster){
						CompoundView.Instance.RefreshLight(true,BelongTo.COMPOUND_BOX,inCompoundIndex);
					}
					refreshLight=false;
				}
				CompoundView.Instance.sellBright.SetActive (true);
			}
			// Distance is measured in world units between the sale anchor and the pointer's world
			// position, unlike the 130-pixel screen radius used for slots.
			if ((CompoundView.Instance.sale.position - Camera.main.ScreenToWorldPoint (Input.mousePosition)).magnitude <100.0011f) {
				if (!isShopMoster) {
					// Selling is refused while the stored guide step is 1, 3 or 5 and the guide
					// flag is 0; shop cards can never be sold.
					if ((PlayerPrefs.GetInt ("guidestep") == 1 || PlayerPrefs.GetInt ("guidestep") == 3 || PlayerPrefs.GetInt ("guidestep") == 5) && PlayerPrefs.GetInt ("guide") == 0) {
						wantSell=false;
					} else {	
						wantSell=true;
					}
				} else {
					wantSell=false;
				}

			} else {
				wantSell=false;
			}
		}

	}


	/// <summary>
	/// A press with two or more touches disables this whole interaction until the next single-touch
	/// press.
	/// </summary>
	public override void OnPointerDown (PointerEventData eventData)
	{
        if(Input.touchCount>1){
			noPomission=true;
		}else{
			noPomission=false;
		}
		if (!noPomission) {
			base.OnPointerDown (eventData);
			// These steps run only when a GuideManager exists: the guide objects matching the
			// current step are destroyed and the card gets its own sorting canvas.
			if (GuideManager.Instance != null) {
		
				if (PlayerPrefs.GetInt ("guidestep") == 3) {
					Destroy (GuideManager.Instance.lib1Obj);
					Destroy (GuideManager.Instance.lib2Obj);
				} else {
					Destroy (GuideManager.Instance.libviewlib1);
					Destroy (GuideManager.Instance.libviewlib2);
				}
			
				// An overriding Canvas lets the card set its own sorting layer and order instead
				// of inheriting them from the parent canvas.
				if (gameObject.GetComponent<Canvas> () == null) {
					gameObject.AddComponent<Canvas> ().overrideSorting = true;
				} else {
					gameObject.GetComponent<Canvas> ().enabled = true;
					gameObject.GetComponent<Canvas> ().overrideSorting = true;
				}
				// A nested Canvas needs its own GraphicRaycaster for the card to keep receiving
				// pointer events.
				if (gameObject.GetComponent<GraphicRaycaster> () == null) {
					gameObject.AddComponent<GraphicRaycaster> ();
				} else {
					gameObject.GetComponent<GraphicRaycaster> ();
				}
				gameObject.GetComponent<Canvas> ().sortingLayerName = "popup_ui";
				gameObject.GetComponent<Canvas> ().sortingOrder = 1;
			}
			refreshLight=true;
			poor = false;
			// Zero, so any later return to a slot centres the card on that slot's point.
			lastTimePosition = Vector3.zero;
			if (isShopMoster) {
				// Shop cards have no character yet, so details come from the model id 100 +
				// inShopIndex; shop index 2 gives "102".
				CompoundView.Instance.detailPanel.ShowByModelId ((100 + inShopIndex) + string.Empty);
			} else {
				CompoundView.Instance.detailPanel.Show (id);
			}
			// Moves the card out of its slot into the cache parent; as the last sibling it is
			// drawn after the other cached children.
			transform.SetParent (CompoundView.Instance.itemCache);
			transform.SetAsLastSibling ();
		}
	}


	/// <summary>
	/// Resolves a drop. The highlight and sale glow are reset, and CheckCompound and
	/// SaveCurrentPlayerTeam run, even when noPomission is set.
	/// </summary>
	public override void OnDragEnd ()
	{
		if (GuideManager.Instance != null) {
			if (gameObject.GetComponent<Canvas> () == null) {
				gameObject.AddComponent<Canvas> ();
			} else {
				gameObject.GetComponent<Canvas> ().enabled = true;
			}
			if (gameObject.GetComponent<GraphicRaycaster> () == null) {
				gameObject.AddComponent<GraphicRaycaster> ();
			} else {
				gameObject.GetComponent<GraphicRaycaster> ().enabled = true;
			}
		}
		CompoundView.Instance.sellBright.SetActive (false);
		CompoundView.Instance.RefreshLight(false,BelongTo.NONE,-1);
		if (!noPomission) {
			base.OnDragEnd ();
			// A sale removes the character and every slot key holding its id, then adds 10 gold.
			// Play is given the old and new totals before Gold is changed.
			if (wantSell) {
				Sell (id);
				CompoundView.Instance.SitInTheRightSeat ();
				CompoundView.Instance.sellBright.SetActive (false);
				CompoundView.Instance.goldPanel.Play (StrategyGameData.Instance.profile.Gold, StrategyGameData.Instance.profile.Gold+10);
				StrategyGameData.Instance.profile.Gold +=10;
			} else {
				if (isShopMoster) {
					CompoundView.Instance.sellBright.SetActive (false);
				}
			
				// Defaults to returning; the bag, compound and team loops clear it when the
				// pointer is over one of their points.
				returnSelfPos = true;
				// A drop near a shop point keeps returnSelfPos true and sets an offset, which the
				// return step overwrites with lastTimePosition.
				for (int i = 0; i < CompoundView.Instance.shopPoint.Count; i++) {
					if ((Camera.main.WorldToScreenPoint (CompoundView.Instance.shopPoint [i].position) - Input.mousePosition).magnitude < attractDistance) {
						returnSelfPos = true;
						transform.GetComponent<RectTransform> ().localPosition = Camera.main.WorldToScreenPoint (CompoundView.Instance.shopPoint [i].position) - Camera.main.WorldToScreenPoint (selfTransform.position);
					}
				}
				// In guide steps 1, 3 and 5 with the guide flag at 0, the bag is not a drop
				// target.
				if ((PlayerPrefs.GetInt ("guidestep") == 1 || PlayerPrefs.GetInt ("guidestep") == 3 || PlayerPrefs.GetInt ("guidestep") == 5) && PlayerPrefs.GetInt ("guide") == 0) {
				} else {
					for (int i = 0; i < CompoundView.Instance.bagPoint.Count; i++) {
						if ((Camera.main.WorldToScreenPoint (CompoundView.Instance.bagPoint [i].position) - Input.mousePosition).magnitude < attractDistance) {
						
						
							returnSelfPos = false;
							// Slot numbers are absolute: i + bagTapIndex * 6. A card dropped back
							// on the slot that already holds its own id just returns; shop cards
							// skip this test.
							if (!GetIdBySlot (BelongTo.BAG, i + CompoundView.Instance.bagTapIndex * 6).Equals (id) || isShopMoster) {
								// For an empty slot the card moves there and its flags are
								// rewritten; a shop card must first be paid for.
								if (isEmptyBox (BelongTo.BAG, i + CompoundView.Instance.bagTapIndex * 6)) {
									transform.position = CompoundView.Instance.bagPoint [i].position;
									isTeamMoster = false;
									isCompoundMonster = false;
									isBagMonster = true;
									inBagIndex = i + CompoundView.Instance.bagTapIndex * 6;
									bool dealNewCharacterFail=false;
									if (isShopMoster) {
										if (StrategyGameData.Instance.profile.Gold >= 10) {
											// Buying creates a character from model id 100 +
											// inShopIndex and adopts its new id. The shop slot is
											// then refilled and 10 gold deducted.
											id = StrategyGameData.Instance.characterDataConfig.AddCharacter ((100 + inShopIndex) + string.Empty);
											
											CompoundView.Instance.Instantiate (inShopIndex);
											CompoundView.Instance.HideColor (inShopIndex);
											CompoundView.Instance.goldPanel.Play (StrategyGameData.Instance.profile.Gold, StrategyGameData.Instance.profile.Gold - 10);

											StrategyGameData.Instance.profile.Gold -= 10;
										} else {
											// With under 10 gold the placement is undone. The card
											// still counts as a shop card, so it returns to its
											// shop point and the buy-coin dialog opens next frame.
											returnSelfPos = true;
											isBagMonster = false;
											StartCoroutine ("ShowBuyCoinView");
											dealNewCharacterFail=true;
										}
									}
									if (!dealNewCharacterFail) {
										SitDown (BelongTo.BAG, i + CompoundView.Instance.bagTapIndex * 6, id);
									}

								} else {
									// For an occupied slot an owned card swaps. If card A in
									// Team_1 is dropped on Bag_3 holding B, SitDown clears Team_1
									// and writes A to Bag_3. ReplaceId then writes B into Team_1,
									// the snapshot slot that held A. A shop card cannot take an
									// occupied slot and returns.
									if (!isShopMoster) {
										string newId = GetIdBySlot (BelongTo.BAG, i + CompoundView.Instance.bagTapIndex * 6);
										SitDown (BelongTo.BAG, i + CompoundView.Instance.bagTapIndex * 6, id);
										ReplaceId (oldId, newId);
										CompoundView.Instance.SitInTheRightSeat ();
									} else {
										returnSelfPos = true;
									}
								}
							} else {
								returnSelfPos = true;
							}

						}
					}
				}
				// Compound slots are not targets in guide steps 1 and 5.
				if (PlayerPrefs.GetInt ("guidestep") != 1 && PlayerPrefs.GetInt ("guidestep") != 5) { 
					// The loop stops at Count - 1, so the last entry of compoundPoint is never a
					// drop target here.
					for (int i = 0; i < CompoundView.Instance.compoundPoint.Count-1; i++) {
						if ((Camera.main.WorldToScreenPoint (CompoundView.Instance.compoundPoint [i].position) - Input.mousePosition).magnitude < attractDistance) {
						
							returnSelfPos = false;
							if (!GetIdBySlot (BelongTo.COMPOUND_BOX, i).Equals (id) || isShopMoster) {
								if (isEmptyBox (BelongTo.COMPOUND_BOX, i)) {
									transform.position = CompoundView.Instance.compoundPoint [i].position;
									isTeamMoster = false;
									isCompoundMonster = true;
									isBagMonster = false;
									inCompoundIndex = i;
									bool dealNewCharacterFail=false;
									if (isShopMoster) {
										if (StrategyGameData.Instance.profile.Gold >= 10) {
											id = StrategyGameData.Instance.characterDataConfig.AddCharacter ((100 + inShopIndex) + string.Empty);
										
											CompoundView.Instance.Instantiate (inShopIndex);
											CompoundView.Instance.HideColor (inShopIndex);
											CompoundView.Instance.goldPanel.Play (StrategyGameData.Instance.profile.Gold, StrategyGameData.Instance.profile.Gold - 10);

											StrategyGameData.Instance.profile.Gold -= 10;
										} else {
											returnSelfPos = true;
											isCompoundMonster = false;
											StartCoroutine ("ShowBuyCoinView");
											dealNewCharacterFail=true;
										}
									}
									if (!dealNewCharacterFail) {
										SitDown (BelongTo.COMPOUND_BOX, i, id);
									}

								} else {
									if (!isShopMoster) {
										string newId = GetIdBySlot (BelongTo.COMPOUND_BOX, i);
										SitDown (BelongTo.COMPOUND_BOX, i, id);
										ReplaceId (oldId, newId);
										CompoundView.Instance.SitInTheRightSeat ();
									} else {
										returnSelfPos = true;
									}
								}
							} else {
								returnSelfPos = true;
							}
						}
					}
				}

				// Team slots are checked in every guide step. If several regions match, the later
				// loop's result for returnSelfPos wins.
				for (int i = 0; i < CompoundView.Instance.teamPoint.Count; i++) {
					if ((Camera.main.WorldToScreenPoint (CompoundView.Instance.teamPoint [i].position) - Input.mousePosition).magnitude < attractDistance) {
					
						returnSelfPos = false;
						if (!GetIdBySlot (BelongTo.COMBAT_TEAM, i).Equals (id) || isShopMoster) {
							if (isEmptyBox (BelongTo.COMBAT_TEAM, i)) {
								transform.position = CompoundView.Instance.teamPoint [i].position;
								isTeamMoster = true;
								isCompoundMonster = false;
								isBagMonster = false;
								inTeamIndex = i;
								bool dealNewCharacterFail=false;
								if (isShopMoster) {
									if (StrategyGameData.Instance.profile.Gold >= 10) {
										id = StrategyGameData.Instance.characterDataConfig.AddCharacter ((100 + inShopIndex) + string.Empty);
										CompoundView.Instance.Instantiate (inShopIndex);
										CompoundView.Instance.HideColor (inShopIndex);
										CompoundView.Instance.goldPanel.Play (StrategyGameData.Instance.profile.Gold, StrategyGameData.Instance.profile.Gold - 10);
										StrategyGameData.Instance.profile.Gold -= 10;
									} else {
										returnSelfPos = true;
										isTeamMoster = false;
										StartCoroutine ("ShowBuyCoinView");
										dealNewCharacterFail=true;
									}
								}
								if (!dealNewCharacterFail) {
									SitDown (BelongTo.COMBAT_TEAM, i, id);
								}

							} else {
								if (!isShopMoster) {
									string newId = GetIdBySlot (BelongTo.COMBAT_TEAM, i);
									SitDown (BelongTo.COMBAT_TEAM, i, id);
									ReplaceId (oldId, newId);
									CompoundView.Instance.SitInTheRightSeat ();
								} else {
									returnSelfPos = true;
								}
							}
						} else {
							returnSelfPos = true;
						}

					}
				}
				// Reparents by the flags. A shop card that failed to buy is reparented to its shop
				// point, not left where it was dropped.
				if (returnSelfPos) {
					if (isShopMoster) {
						CompoundView.Instance.HideColor (inShopIndex);
						transform.SetParent (CompoundView.Instance.shopPoint [inShopIndex]);
					}
					if (isTeamMoster) {
						transform.SetParent (CompoundView.Instance.teamPoint [inTeamIndex]);
					}
					if (isCompoundMonster) {
						transform.SetParent (CompoundView.Instance.compoundPoint [inCompoundIndex]);
					}
					if (isBagMonster) {
						// The bag view holds six points, so the absolute slot wraps: inBagIndex 10
						// returns to bagPoint[4].
						transform.SetParent (CompoundView.Instance.bagPoint [inBagIndex % 6]);
					}
					transform.GetComponent<RectTransform> ().localPosition = lastTimePosition;
				}
			}
			// An empty model id from the compound slots means no valid recipe, so the preview,
			// pointing finger and tip are cleared.
			if (CompoundView.Instance.GetModelIdByCompoundMaterial ().Equals (string.Empty)) {
				CompoundView.Instance.ShowCompoundPreview (false, string.Empty);
				CompoundView.Instance.finger.GetComponent<Image> ().enabled = false;
				CompoundView.Instance.tip.text = string.Empty;
			} else {
				CompoundView.Instance.ShowCompoundPreview (true, CompoundView.Instance.GetModelIdByCompoundMaterial ());
				// The tip shows a localized label followed by the success rate as a percentage: a
				// rate of 0.75 shows as 75%.
				CompoundView.Instance.tip.text = LTLocalization.GetText ("99") +" "+ CompoundView.Instance.GetSuccessRateByCompoundMaterial () * 100 + "%";
				// The finger appears only when CheckCurrentBagIsFull returns non-zero and gold
				// covers the recipe cost.
				if (!CompoundView.Instance.GetModelIdByCompoundMaterial ().Equals (string.Empty) && CompoundView.Instance.CheckCurrentBagIsFull () != 0 && StrategyGameData.Instance.profile.Gold >= CompoundView.Instance.GetGoldNeedByCompoundMaterial ()) {
					CompoundView.Instance.finger.GetComponent<Image> ().enabled = true;
					CompoundView.Instance.tip.text = LTLocalization.GetText ("99") +" "+ CompoundView.Instance.GetSuccessRateByCompoundMaterial () * 100 + "%";
				}
				// A zero from CheckCurrentBagIsFull overrides the block above and clears the
				// finger and tip.
				if (CompoundView.Instance.CheckCurrentBagIsFull () == 0) {
					CompoundView.Instance.finger.GetComponent<Image> ().enabled = false;
					CompoundView.Instance.tip.text = string.Empty;
				}
			}
		}
		CompoundView.Instance.CheckCompound ();
		CompoundView.Instance.SaveCurrentPlayerTeam ();
	}
	
	/// <summary>
	/// Waits one frame before pushing the dialog, so it opens after OnDragEnd has returned.
	/// </summary>
	IEnumerator ShowBuyCoinView()
	{
		yield return null;
		ContextManager.Instance.Push(new UiCommonViewContext("51", confirmEvent, cancelEvent, UiLayoutType.normal_twoBtn));
	}

	/// <summary>
	/// Calls the base Start explicitly, then routes button clicks to Show, whose body is empty.
	/// </summary>
	void Start ()
	{
		base.Start ();
		GetComponent<Button> ().onClick.AddListener (Show);
	}
	
	void Show ()
	{
	}

	/// <summary>
	/// Bag indices 0 to 11 map to Bag_1..Bag_12, compound 0 to 1 map to Compound_1..2, and team 0
	/// to 3 map to Team_1..4. A slot is empty when its key is absent.
	/// </summary>
	private bool isEmptyBox (BelongTo belongTo, int index)
	{
		switch (belongTo) {
		case BelongTo.BAG:
			switch (index) {
			case 0:
	
				return !PlayerPrefs.HasKey ("Bag_1");
			case 1:
		
				return !PlayerPrefs.HasKey ("Bag_2");
			case 2:
		
				return !PlayerPrefs.HasKey ("Bag_3");
			case 3:
	
				return !PlayerPrefs.HasKey ("Bag_4");
			case 4:
		
				return !PlayerPrefs.HasKey ("Bag_5");
			case 5:
			
				return !PlayerPrefs.HasKey ("Bag_6");
			case 6:
		
				return !PlayerPrefs.HasKey ("Bag_7");
			case 7:
		
				return !PlayerPrefs.HasKey ("Bag_8");
			case 8:
		
				return !PlayerPrefs.HasKey ("Bag_9");
			case 9:

				return !PlayerPrefs.HasKey ("Bag_10");
			case 10:
				
				return !PlayerPrefs.HasKey ("Bag_11");
			case 11:

				return !PlayerPrefs.HasKey ("Bag_12");
			// An index outside a region's range falls through to return false, so that slot is
			// treated as occupied.
			default:
				break;
			}
			break;
		case BelongTo.COMPOUND_BOX:
			switch (index) {
			case 0:
			
				return !PlayerPrefs.HasKey ("Compound_1");
			case 1:
			
				return !PlayerPrefs.HasKey ("Compound_2");
			default:
				break;
			}
			break;
		case BelongTo.COMBAT_TEAM:
			switch (index) {
			case 0:
				return !PlayerPrefs.HasKey ("Team_1");
			case 1:
	
				return !PlayerPrefs.HasKey ("Team_2");
			case 2:
			
				return !PlayerPrefs.HasKey ("Team_3");
			case 3:
				return !PlayerPrefs.HasKey ("Team_4");
			default:
				break;
			}
			break;
		}
		return false;
	}
	
	/// <summary>
	/// Moves id into the target slot. An owned card is first removed from every key holding its id,
	/// and that id is recorded in oldId, before the target key is written.
	/// </summary>
	private void SitDown (BelongTo belongTo, int index, string id)
	{
		// Snapshot order: Bag_1..6 at 0 to 5, Compound_1..2 at 6 and 7, Team_1..4 at 8 to 11, and
		// Bag_7..12 at 12 to 17. ReplaceId uses the same order.
		characterIdArray = new string[18];
		characterIdArray [0] = PlayerPrefs.GetString ("Bag_1");
		characterIdArray [1] = PlayerPrefs.GetString ("Bag_2");
		characterIdArray [2] = PlayerPrefs.GetString ("Bag_3");
		characterIdArray [3] = PlayerPrefs.GetString ("Bag_4");
		characterIdArray [4] = PlayerPrefs.GetString ("Bag_5");
		characterIdArray [5] = PlayerPrefs.GetString ("Bag_6");
		characterIdArray [6] = PlayerPrefs.GetString ("Compound_1");
		characterIdArray [7] = PlayerPrefs.GetString ("Compound_2");
		characterIdArray [8] = PlayerPrefs.GetString ("Team_1");
		characterIdArray [9] = PlayerPrefs.GetString ("Team_2");
		characterIdArray [10] = PlayerPrefs.GetString ("Team_3");
		characterIdArray [11] = PlayerPrefs.GetString ("Team_4");
		characterIdArray [12] = PlayerPrefs.GetString ("Bag_7");
		characterIdArray [13] = PlayerPrefs.GetString ("Bag_8");
		characterIdArray [14] = PlayerPrefs.GetString ("Bag_9");
		characterIdArray [15] = PlayerPrefs.GetString ("Bag_10");
		characterIdArray [16] = PlayerPrefs.GetString ("Bag_11");
		characterIdArray [17] = PlayerPrefs.GetString ("Bag_12");
		// Shop cards have no existing slot, so nothing is deleted and oldId keeps its previous
		// value.
		if (!isShopMoster) {
	
			if (characterIdArray [0].Equals (id)) {
				PlayerPrefs.DeleteKey ("Bag_1");
				oldId = id;
			}
			if (characterIdArray [1].Equals (id)) {
				PlayerPrefs.DeleteKey ("Bag_2");
				oldId = id;
			}
			if (characterIdArray [2].Equals (id)) {
				PlayerPrefs.DeleteKey ("Bag_3");
				oldId = id;
			}
			if (characterIdArray [3].Equals (id)) {
				PlayerPrefs.DeleteKey ("Bag_4");
				oldId = id;
			}
			if (characterIdArray [4].Equals (id)) {
				PlayerPrefs.DeleteKey ("Bag_5");
				oldId = id;
			}
			if (characterIdArray [5].Equals (id)) {
				PlayerPrefs.DeleteKey ("Bag_6");
				oldId = id;
			}
			if (characterIdArray [6].Equals (id)) {
				PlayerPrefs.DeleteKey ("Compound_1");
				oldId = id;
			}
			if (characterIdArray [7].Equals (id)) {
				PlayerPrefs.DeleteKey ("Compound_2");
				oldId = id;
			}
			if (characterIdArray [8].Equals (id)) {
				PlayerPrefs.DeleteKey ("Team_1");
				oldId = id;
			}
			if (characterIdArray [9].Equals (id)) {
				PlayerPrefs.DeleteKey ("Team_2");
				oldId = id;
			}
			if (characterIdArray [10].Equals (id)) {
				PlayerPrefs.DeleteKey ("Team_3");
				oldId = id;
			}
			if (characterIdArray [11].Equals (id)) {
				PlayerPrefs.DeleteKey ("Team_4");
				oldId = id;
			}
			if (characterIdArray [12].Equals (id)) {
				PlayerPrefs.DeleteKey ("Bag_7");
				oldId = id;
			}
			if (characterIdArray [13].Equals (id)) {
				PlayerPrefs.DeleteKey ("Bag_8");
				oldId = id;
			}
			if (characterIdArray [14].Equals (id)) {
				PlayerPrefs.DeleteKey ("Bag_9");
				oldId = id;
			}
			if (characterIdArray [15].Equals (id)) {
				PlayerPrefs.DeleteKey ("Bag_10");
				oldId = id;
			}
			if (characterIdArray [16].Equals (id)) {
				PlayerPrefs.DeleteKey ("Bag_11");
				oldId = id;
			}
			if (characterIdArray [17].Equals (id)) {
				PlayerPrefs.DeleteKey ("Bag_12");
				oldId = id;
			}
		}
		// The target key is written after the deletions, so a card moved within a region ends up
		// only in the new slot.
		switch (belongTo) {
		case BelongTo.BAG:
			switch (index) {
			case 0:
				PlayerPrefs.SetString ("Bag_1", id);
				break;
			case 1:
				PlayerPrefs.SetString ("Bag_2", id);
				break;
			case 2:
				PlayerPrefs.SetString ("Bag_3", id);
				break;
			case 3:
				PlayerPrefs.SetString ("Bag_4", id);
				break;
			case 4:
				PlayerPrefs.SetString ("Bag_5", id);
				break;
			case 5:
				PlayerPrefs.SetString ("Bag_6", id);
				break;
			case 6:
				PlayerPrefs.SetString ("Bag_7", id);
				break;
			case 7:
				PlayerPrefs.SetString ("Bag_8", id);
				break;
			case 8:
				PlayerPrefs.SetString ("Bag_9", id);
				break;
			case 9:
				PlayerPrefs.SetString ("Bag_10", id);
				break;
			case 10:
				PlayerPrefs.SetString ("Bag_11", id);
				break;
			case 11:
				PlayerPrefs.SetString ("Bag_12", id);
				break;
			default:
				break;
			}
			break;
		case BelongTo.COMPOUND_BOX:
			switch (index) {
			case 0:
				PlayerPrefs.SetString ("Compound_1", id);
				break;
			case 1:
				PlayerPrefs.SetString ("Compound_2", id);
				break;
			default:
				break;
			}
			break;
		case BelongTo.COMBAT_TEAM:
			switch (index) {
			case 0:
				PlayerPrefs.SetString ("Team_1", id);
				break;
			case 1:
				PlayerPrefs.SetString ("Team_2", id);
				break;
			case 2:
				PlayerPrefs.SetString ("Team_3", id);
				break;
			case 3:
				PlayerPrefs.SetString ("Team_4", id);
				break;
			default:
				break;
			}
			break;
		}
        // Once placed, the card is treated as an owned character on later drags.
        if (isShopMoster)
        {
            isShopMoster = false;
        }
	}
	
	/// <summary>
	/// Clears every slot key whose stored value equals id, checking all 18 keys so duplicates are
	/// removed too.
	/// </summary>
	private void DeleteKeyById (string id)
	{
		if (PlayerPrefs.GetString ("Bag_1").Equals (id)) {
			PlayerPrefs.DeleteKey ("Bag_1");
		}
		if (PlayerPrefs.GetString ("Bag_2").Equals (id)) {
			PlayerPrefs.DeleteKey ("Bag_2");
		}
		if (PlayerPrefs.GetString ("Bag_3").Equals (id)) {
			PlayerPrefs.DeleteKey ("Bag_3");
		}
		if (PlayerPrefs.GetString ("Bag_4").Equals (id)) {
			PlayerPrefs.DeleteKey ("Bag_4");
		}
		if (PlayerPrefs.GetString ("Bag_5").Equals (id)) {
			PlayerPrefs.DeleteKey ("Bag_5");
		}
		if (PlayerPrefs.GetString ("Bag_6").Equals (id)) {
			PlayerPrefs.DeleteKey ("Bag_6");
		}
		if (PlayerPrefs.GetString ("Compound_1").Equals (id)) {
			PlayerPrefs.DeleteKey ("Compound_1");
		}
		if (PlayerPrefs.GetString ("Compound_2").Equals (id)) {
			PlayerPrefs.DeleteKey ("Compound_2");
		}
		if (PlayerPrefs.GetString ("Team_1").Equals (id)) {
			PlayerPrefs.DeleteKey ("Team_1");
		}
		if (PlayerPrefs.GetString ("Team_2").Equals (id)) {
			PlayerPrefs.DeleteKey ("Team_2");
		}
		if (PlayerPrefs.GetString ("Team_3").Equals (id)) {
			PlayerPrefs.DeleteKey ("Team_3");
		}
		if (PlayerPrefs.GetString ("Team_4").Equals (id)) {
			PlayerPrefs.DeleteKey ("Team_4");
		}
		if (PlayerPrefs.GetString ("Bag_7").Equals (id)) {
			PlayerPrefs.DeleteKey ("Bag_7");
		}
		if (PlayerPrefs.GetString ("Bag_8").Equals (id)) {
			PlayerPrefs.DeleteKey ("Bag_8");
		}
		if (PlayerPrefs.GetString ("Bag_9").Equals (id)) {
			PlayerPrefs.DeleteKey ("Bag_9");
		}
		if (PlayerPrefs.GetString ("Bag_10").Equals (id)) {
			PlayerPrefs.DeleteKey ("Bag_10");
		}
		if (PlayerPrefs.GetString ("Bag_11").Equals (id)) {
			PlayerPrefs.DeleteKey ("Bag_11");
		}
		if (PlayerPrefs.GetString ("Bag_12").Equals (id)) {
			PlayerPrefs.DeleteKey ("Bag_12");
		}
	}

	/// <summary>
	/// Reads the stored id for a region and slot, with the same index-to-key mapping as isEmptyBox;
	/// an index out of range returns string.Empty.
	/// </summary>
	private string GetIdBySlot (BelongTo belongTo, int index)
	{
		switch (belongTo) {
		case BelongTo.BAG:
			switch (index) {
			case 0:
				return PlayerPrefs.GetString ("Bag_1");
			case 1:
		
				return PlayerPrefs.GetString ("Bag_2");
			case 2:
		
				return PlayerPrefs.GetString ("Bag_3");
			case 3:
		
				return PlayerPrefs.GetString ("Bag_4");
			case 4:
			
				return PlayerPrefs.GetString ("Bag_5");
			case 5:
			
				return PlayerPrefs.GetString ("Bag_6");
			case 6:
		
				return PlayerPrefs.GetString ("Bag_7");
			case 7:
				
				return PlayerPrefs.GetString ("Bag_8");
			case 8:
				
				return PlayerPrefs.GetString ("Bag_9");
			case 9:
		
				return PlayerPrefs.GetString ("Bag_10");
			case 10:
		
				return PlayerPrefs.GetString ("Bag_11");
			case 11:
				
				return PlayerPrefs.GetString ("Bag_12");
			default:
				break;
			}
			break;
		case BelongTo.COMPOUND_BOX:
			switch (index) {
			case 0:
		
				return PlayerPrefs.GetString ("Compound_1");
			case 1:
			
				return PlayerPrefs.GetString ("Compound_2");
			default:
				break;
			}
			break;
		case BelongTo.COMBAT_TEAM:
			switch (index) {
			case 0:
		
				return PlayerPrefs.GetString ("Team_1");
			case 1:
				
				return PlayerPrefs.GetString ("Team_2");
			case 2:
				return PlayerPrefs.GetString ("Team_3");
			case 3:
			
				return PlayerPrefs.GetString ("Team_4");
			default:
				break;
			}
			break;
		}
		return string.Empty;
	}

	/// <summary>
	/// Compares against the snapshot from the last SitDown, not current PlayerPrefs. Each slot that
	/// held oldId before the move now receives newId.
	/// </summary>
	private void ReplaceId (string oldId, string newId)
	{
		if (characterIdArray [0].Equals (oldId)) {
			PlayerPrefs.SetString ("Bag_1", newId);
		}
		if (characterIdArray [1].Equals (oldId)) {
			PlayerPrefs.SetString ("Bag_2", newId);
		}
		if (characterIdArray [2].Equals (oldId)) {
			PlayerPrefs.SetString ("Bag_3", newId);
		}
		if (characterIdArray [3].Equals (oldId)) {
			PlayerPrefs.SetString ("Bag_4", newId);
		}
		if (characterIdArray [4].Equals (oldId)) {
			PlayerPrefs.SetString ("Bag_5", newId);
		}
		if (characterIdArray [5].Equals (oldId)) {
			PlayerPrefs.SetString ("Bag_6", newId);
		}
		if (characterIdArray [6].Equals (oldId)) {
			PlayerPrefs.SetString ("Compound_1", newId);
		}
		if (characterIdArray [7].Equals (oldId)) {
			PlayerPrefs.SetString ("Compound_2", newId);
		}
		if (characterIdArray [8].Equals (oldId)) {
			PlayerPrefs.SetString ("Team_1", newId);
		}
		if (characterIdArray [9].Equals (oldId)) {
			PlayerPrefs.SetString ("Team_2", newId);
		}
		if (characterIdArray [10].Equals (oldId)) {
			PlayerPrefs.SetString ("Team_3", newId);
		}
		if (characterIdArray [11].Equals (oldId)) {
			PlayerPrefs.SetString ("Team_4", newId);
		}
		if (characterIdArray [12].Equals (oldId)) {
			PlayerPrefs.SetString ("Bag_7", newId);
		}
		if (characterIdArray [13].Equals (oldId)) {
			PlayerPrefs.SetString ("Bag_8", newId);
		}
		if (characterIdArray [14].Equals (oldId)) {
			PlayerPrefs.SetString ("Bag_9", newId);
		}
		if (characterIdArray [15].Equals (oldId)) {
			PlayerPrefs.SetString ("Bag_10", newId);
		}
		if (characterIdArray [16].Equals (oldId)) {
			PlayerPrefs.SetString ("Bag_11", newId);
		}
		if (characterIdArray [17].Equals (oldId)) {
			PlayerPrefs.SetString ("Bag_12", newId);
		}
	}
	
	/// <summary>
	/// The character is removed from the config first, then every slot key that still references it
	/// is cleared.
	/// </summary>
	private void Sell (string id)
	{
		StrategyGameData.Instance.characterDataConfig.RemoveCharacter (id);
		DeleteKeyById (id);
	}
}
