/*
 * Runs a timed surprise-card level. Once the base launch flag is set, it fills card bags from the
 * bonus and malus card roots, filtered by the player profile. It then deals two regular bonus
 * cards plus one secret card onto UI panels. Picking a card through LaunchCard or ActivateCard
 * plays its effect and deals the next hand. This repeats until the countdown in LaunchCoroutine
 * reaches zero and the level manager moves on. Dealt cards are parented to panel slots and
 * returned to a card root afterward.
 */
using UnityEngine;
using System.Collections.Generic;

[AddComponentMenu("Scripts/LevelBonus/Surprise")]
public class RALSAVO_LevelBonusSurprise : RALSAVO_LevelBonus
{
	[SerializeField] private float		_levelDuration		= 60.0f;
	[SerializeField] private float		_activationTime		= 2.0f;
	[SerializeField] private float		_displayTime		= 2.0f;
	[SerializeField] private float		_nextCardTime		= 5.0f;
	[SerializeField] private int		_shuffleMalusQuantity	= 2;
	[SerializeField] private int		_shuffleBonusQuantity	= 2;
	[SerializeField] private int		_shuffleBigLvl2Quantity	= 9;
	[SerializeField] private int		_shuffleBigLvl3Quantity	= 1;
	[SerializeField] private GameObject	_bonusCards				= null;
	[SerializeField] private GameObject	_malusCards				= null;
	[SerializeField] private AudioClip	_cardOutClip			= null;
	[SerializeField] private AudioClip	_badChoiceClip			= null;
	[SerializeField] private AudioClip	_goodChoiceClip			= null;
	[SerializeField] private AudioClip	_popCardsClip			= null;

	private List<RALSAVO_SurpriseCard>	_selectedCardsList		= new List<RALSAVO_SurpriseCard>();
	private	List<UIPanel>			_cardPanelsList			= new List<UIPanel>();
	private	RALSAVO_SurpriseCard		_selectedMalusBonusCard	= null;
	private	RALSAVO_SurpriseCard		_selectedSecretCard		= null;

	private CYREVIO_CircularTimer					_circularTimer			= null;
	private	float						_timer;
	private	bool						_secretCardIsBonus;
	private	bool						_secretCardIsBigBonus;
	private CYREVIO_ShuffleBag<int>					_surpriseShuffle;
	private CYREVIO_ShuffleBag<int>					_bigBonusShuffle;
	private CYREVIO_ShuffleBag<RALSAVO_SurpriseCard>	_bonusCardShuffle;
	private CYREVIO_ShuffleBag<RALSAVO_SurpriseCard>	_bigBonusCardLvl2Shuffle;
	private CYREVIO_ShuffleBag<RALSAVO_SurpriseCard>	_bigBonusCardLvl3Shuffle;
	private CYREVIO_ShuffleBag<RALSAVO_SurpriseCard>	_malusCardShuffle;
	private	bool						_locked;
	
	public	bool	Locked{get{return _locked;}set{_locked = value;}}

	
	protected override void Awake()
	{
		#region Base initialization
		// Base initialization
		base.Awake();
		#endregion Base initialization
		_type		= LevelBonusType.Surprise;
		_timer 		= _levelDuration;
		
		// SelectCards reads 0 from _surpriseShuffle as a malus secret card and 1 as a bonus one,
		// each added in the configured quantity. A bonus then draws from _bigBonusShuffle, where 3
		// picks the level 3 big bonus and anything else the level 2 one. The four card bags stay
		// empty until CreateCardsList runs.
		_surpriseShuffle		= new CYREVIO_ShuffleBag<int>();
		_surpriseShuffle.AddMany(0, _shuffleMalusQuantity);
		_surpriseShuffle.AddMany(1, _shuffleBonusQuantity);
		_bigBonusShuffle		= new CYREVIO_ShuffleBag<int>();
		_bigBonusShuffle.AddMany(2, _shuffleBigLvl2Quantity);
		_bigBonusShuffle.AddMany(3, _shuffleBigLvl3Quantity);
		_bonusCardShuffle		= new CYREVIO_ShuffleBag<RALSAVO_SurpriseCard>();
		_bigBonusCardLvl2Shuffle= new CYREVIO_ShuffleBag<RALSAVO_SurpriseCard>();
		_bigBonusCardLvl3Shuffle= new CYREVIO_ShuffleBag<RALSAVO_SurpriseCard>();
		_malusCardShuffle		= new CYREVIO_ShuffleBag<RALSAVO_SurpriseCard>();
	}
	
	protected void Start()
	{
		// Create the panel's list
		UIPanel	cardsPanel	= RALSAVO_LevelManager.Instance.CardsPanel;
		// Only children of the panel's first child that carry a UIPanel become card slots, in
		// hierarchy order, and each slot's first-child MeshRenderer is hidden. DisplayCards needs
		// one slot per regular card plus one for the secret card.
		foreach(Transform t in cardsPanel.transform.GetChild(0))
		{
			UIPanel	panel		= t.GetComponent<UIPanel>();
			if(!panel) continue;
			_cardPanelsList.Add(panel);
			t.GetChild(0).GetComponent<MeshRenderer>().enabled	= false;
		}
		
		RALSAVO_SpellManager.Instance.FreeMode	= true;
		StartCoroutine(LaunchCoroutine());
		_circularTimer = RALSAVO_LevelManager.Instance.TimerPanel.GetComponent<CYREVIO_CircularTimer>();//CircularTimer
		_circularTimer.SetValue(_timer, _levelDuration);
	}
	
	protected System.Collections.IEnumerator LaunchCoroutine()
	{
		// Nothing is dealt until the base class sets _isLaunched, and one more second passes
		// before the bags are filled and the first hand shows.
		while(!_isLaunched) {yield return null;}
		
		yield return new WaitForSeconds(1.0f);
		
		
		CreateCardsList();
		DisplayCards();
		
		// The countdown runs on frame time and displays whole seconds rounded up, e.g. 12.3
		// remaining shows 13. When it passes zero, Next is called once, whatever hand or card
		// effect is still running.
		while(_timer > 0.0f)
		{
			_timer -= Time.deltaTime;
			_circularTimer.SetValue(Mathf.CeilToInt(_timer), _levelDuration);
			yield return null;
		}
		
		RALSAVO_LevelManager.Instance.Next();
	}
	
	protected void CreateCardsList()
	{
		// Companion cards whose companion has a profile level above zero go in by card level:
		// level 1 into the regular bonus bag, level 2 into the level 2 bag, and higher into the
		// level 3 bag. Every other bonus-root card is read as a spell card and enters only if its
		// spell is enabled. Each card is added ShuffleValue times.
		RALSAVO_SurpriseCard[] companionCards = _bonusCards.GetComponentsInChildren<RALSAVO_SurpriseCard>();
		
		foreach(RALSAVO_SurpriseCard surpriseCard in companionCards)
		{
			if(surpriseCard is RALSAVO_SurpriseCardCompanion)
			{
				RALSAVO_SurpriseCardCompanion companionCard = surpriseCard as RALSAVO_SurpriseCardCompanion;
				if(CYREVIO_Mgr.Profile.CompanionsLvl[(int)companionCard.Type] > 0 && companionCard.Level == 1)
					_bonusCardShuffle.AddMany(surpriseCard, surpriseCard.ShuffleValue);
				if(CYREVIO_Mgr.Profile.CompanionsLvl[(int)companionCard.Type] >= 1 && companionCard.Level > 1)
				{
					if(companionCard.Level == 2)
						_bigBonusCardLvl2Shuffle.AddMany(surpriseCard, surpriseCard.ShuffleValue);
					else
						_bigBonusCardLvl3Shuffle.AddMany(surpriseCard, surpriseCard.ShuffleValue);
				}
			}
			else
			{
				RALSAVO_SurpriseCardSpell	spellCard	= surpriseCard as RALSAVO_SurpriseCardSpell;
				if(CYREVIO_Mgr.Profile.SpellsEnabled[(int)spellCard.Type])
					_bonusCardShuffle.AddMany(surpriseCard, surpriseCard.ShuffleValue);
			}
		}
		
		RALSAVO_SurpriseCard[] malusCards = _malusCards.GetComponentsInChildren<RALSAVO_SurpriseCard>();
		
		foreach(RALSAVO_SurpriseCard surpriseCard in malusCards)
		{
			// Blizzard and Electrocution maluses are left out on level number 1, while other
			// maluses always go in.
			if(surpriseCard is RALSAVO_SurpriseCardBlizzard || surpriseCard is RALSAVO_SurpriseCardElectrocution)
			{
				if(CYREVIO_Mgr.Profile.CurrentLevelNum != 1)
					_malusCardShuffle.AddMany(surpriseCard, surpriseCard.ShuffleValue);
			}
			else
				_malusCardShuffle.AddMany(surpriseCard, surpriseCard.ShuffleValue);
		}
	}
	
	protected void DisplayCards()
	{
		// don't do nothing if game is finished
		if(RALSAVO_LevelManager.Instance.Ended) {return;}
		
		SelectCards();
		
		Debug.Log("Nb Bonus Cards : " + _selectedCardsList.Count);
		
		// Dispose Cards in the screen
		int	i	= 0;
		foreach(RALSAVO_SurpriseCard card in _selectedCardsList)
		{
			_cardPanelsList[i].transform.localRotation	= Quaternion.identity;
			card.transform.parent			= _cardPanelsList[i].transform.GetChild(0);
			card.transform.localPosition	= Vector3.zero;
			card.transform.localRotation	= Quaternion.identity;
			card.transform.localScale		= Vector3.one;
			// Each card starts in toggle state 0 with input off, and its first layer becomes the
			// slot's hidden UIButton. DisplayCardsCoroutine turns input on one second later, so
			// clicks during the bring-in transition are ignored.
			card.GetComponent<UIStateToggleBtn>().SetToggleState(0);
			card.GetComponent<UIStateToggleBtn>().controlIsEnabled	= false;
			card.GetComponent<UIStateToggleBtn>().layers[0]	= _cardPanelsList[i].GetComponentInChildren<UIButton>();
			card.GetComponent<UIStateToggleBtn>().layers[0].Hide(true);
			_cardPanelsList[i].AddChild(card.gameObject);
			_cardPanelsList[i].StartTransition(UIPanelManager.SHOW_MODE.BringInBack);
			i++;
		}
		// After the loop, i indexes the slot right after the regular cards, which takes the secret
		// card.
		_cardPanelsList[i].transform.localRotation	= Quaternion.identity;
		_selectedSecretCard.transform.parent			= _cardPanelsList[i].transform.GetChild(0);
		_selectedSecretCard.transform.localPosition		= Vector3.zero;
		_selectedSecretCard.transform.localRotation		= Quaternion.identity;
		_selectedSecretCard.transform.localScale		= Vector3.one;
		_selectedSecretCard.GetComponent<UIStateToggleBtn>().SetToggleState(0);
		_selectedSecretCard.GetComponent<UIStateToggleBtn>().controlIsEnabled	= false;
		_selectedSecretCard.GetComponent<UIStateToggleBtn>().layers[0]	= _cardPanelsList[i].GetComponentInChildren<UIButton>();
		_selectedSecretCard.GetComponent<UIStateToggleBtn>().layers[0].Hide(true);
		_cardPanelsList[i].AddChild(_selectedSecretCard.gameObject);
		_cardPanelsList[i].StartTransition(UIPanelManager.SHOW_MODE.BringInBack);
		CYREVIO_Mgr.Sound.Play(_popCardsClip, audio);
		StartCoroutine(DisplayCardsCoroutine());
	}
	
	private System.Collections.IEnumerator DisplayCardsCoroutine()
	{
		yield return new WaitForSeconds(1.0f);
		foreach(RALSAVO_SurpriseCard card in _selectedCardsList)
			card.GetComponent<UIStateToggleBtn>().controlIsEnabled	= true;
		_selectedSecretCard.GetComponent<UIStateToggleBtn>().controlIsEnabled	= true;
	}

	public void LaunchCard(RALSAVO_SurpriseCard card_)
	{
		StartCoroutine(LaunchCardCoroutine(card_));
	}
	
	public System.Collections.IEnumerator LaunchCardCoroutine(RALSAVO_SurpriseCard card_)
	{
		// Every dealt card loses input and its button layer; the chosen one is brought forward and
		// the rest dismissed. When a regular card is chosen, the unused secret card is added back
		// to the bag matching its flags: level 3, level 2 or malus.
		foreach(RALSAVO_SurpriseCard card in _selectedCardsList)
		{
			card.GetComponent<UIStateToggleBtn>().layers[0].Hide(true);
			card.GetComponent<UIStateToggleBtn>().controlIsEnabled	= false;
			if(card == card_)
			{
				card.transform.parent.parent.GetComponent<UIPanel>().StartTransition(UIPanelManager.SHOW_MODE.BringInForward);
				if(_secretCardIsBigBonus)
					_bigBonusCardLvl3Shuffle.Add(_selectedSecretCard);
				else if(_secretCardIsBonus)
					_bigBonusCardLvl2Shuffle.Add(_selectedSecretCard);
				else
					_malusCardShuffle.Add(_selectedSecretCard);
			}
			else
				card.transform.parent.parent.GetComponent<UIPanel>().StartTransition(UIPanelManager.SHOW_MODE.DismissBack);
		}
		
		_selectedSecretCard.GetComponent<UIStateToggleBtn>().layers[0].Hide(true);
		_selectedSecretCard.GetComponent<UIStateToggleBtn>().controlIsEnabled	= false;
		if(_selectedSecretCard == card_)
		{
			// The good or bad clip plays only when the secret card itself is picked, chosen by
			// whether it was a bonus.
			if(_secretCardIsBonus)
				CYREVIO_Mgr.Sound.Play(_goodChoiceClip, audio);
			else
				CYREVIO_Mgr.Sound.Play(_badChoiceClip, audio);
			_selectedSecretCard.transform.parent.parent.GetComponent<UIPanel>().StartTransition(UIPanelManager.SHOW_MODE.BringInForward);
		}
		else
			_selectedSecretCard.transform.parent.parent.GetComponent<UIPanel>().StartTransition(UIPanelManager.SHOW_MODE.DismissBack);
		
		// After a pick, the effect fires after _activationTime. The card stays shown for
		// _displayTime and for as long as Locked is true, then leaves, and the next hand comes
		// _nextCardTime later. With the defaults that is at least 2 + 2 + 5 = 9 seconds per round.
		yield return new WaitForSeconds(_activationTime);
		card_.ActivateCard();
		
		yield return new WaitForSeconds(_displayTime);
		while(_locked) {yield return null;}
		CYREVIO_Mgr.Sound.Play(_cardOutClip, audio);
		card_.transform.parent.parent.GetComponent<UIPanel>().StartTransition(UIPanelManager.SHOW_MODE.DismissForward);
		
		yield return new WaitForSeconds(_nextCardTime);

		// Regular cards go back under the bonus root before the next deal; the bags are filled
		// once in CreateCardsList and are not rebuilt from the roots.
		foreach(RALSAVO_SurpriseCard card in _selectedCardsList)
		{
			card.transform.parent	= _bonusCards.transform;
			card.transform.localPosition	= Vector3.zero;
		}
		if(_secretCardIsBonus)
			_selectedSecretCard.transform.parent = _malusCards.transform;
		else
			_selectedSecretCard.transform.parent	= _bonusCards.transform;
		_selectedSecretCard.transform.localPosition	= Vector3.zero;
		DisplayCards();
	}
	
	protected void SelectCards()
	{
		_selectedCardsList.Clear();
		// A level 2, a level 3 and a malus card are drawn every hand, though only one becomes the
		// secret card. _secretCardIsBigBonus is reset first so a malus hand never keeps the
		// previous value.
		_selectedCardsList.AddRange(_bonusCardShuffle.GetMany(2, true));
		RALSAVO_SurpriseCard	bigLvl2Card	= _bigBonusCardLvl2Shuffle.Get();
		RALSAVO_SurpriseCard	bigLvl3Card	= _bigBonusCardLvl3Shuffle.Get();
		_selectedMalusBonusCard			= _malusCardShuffle.Get();
		
		int	surpriseValue	= _surpriseShuffle.Get();
		_secretCardIsBigBonus	= false;
		if(surpriseValue == 0)
		{
			_selectedSecretCard	= _selectedMalusBonusCard;
			_secretCardIsBonus	= false;
		}
		else
		{
			surpriseValue	= _bigBonusShuffle.Get();
			if(surpriseValue == 3)
			{
				_selectedSecretCard	= bigLvl3Card;
				_secretCardIsBigBonus	= true;
			}
			else
				_selectedSecretCard	= bigLvl2Card;
			_secretCardIsBonus	= true;
		}
	}	

	
	public void ActivateCard(int id_)
	{
		// Triggers the toggle in slot id_ only while its input is enabled, so calls during
		// transitions or after a pick do nothing.
		UIStateToggleBtn card	= _cardPanelsList[id_].GetComponentInChildren<UIStateToggleBtn>();
		if(card && card.controlIsEnabled)
			card.ActivateManually();
	}
}
