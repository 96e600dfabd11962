/*
 * Holds a serialized list of bonus packs, each with a type, an id, a unit kind and a value, and
 * applies every enabled pack of a requested type to a number. A pack is enabled through the player
 * profile when coming from the map, and otherwise through the level's debug id set. Awake
 * publishes this component as Instance. The Editor methods keep a 32-bit mask of used ids in step
 * with the list, so a new pack gets the lowest free id.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

public class RALSAVO_BonusPackManager : MonoBehaviour
{
	[System.Serializable]
	public class BonusPackData
	{
        [SerializeField] BonusPackType	_type;
        public BonusPackType Type{get{return _type;}}
		[SerializeField] int			_id;
		public int ID{get{return _id;}}
		public BonusUnitType			UnitType;
		public float					Value;
		[System.NonSerialized]
		public bool						Foldout	= false;
		
		public BonusPackData(int id_, BonusPackType type_)
		{
			_id		= id_;
			_type	= type_;
		}
        
        public bool Enabled
        {
            get
            {
                if(CYREVIO_Mgr.Profile.ComingFromMap) return CYREVIO_Mgr.Profile.BonusPackEnabled(_id);
                else                              return RALSAVO_LevelData.Instance.DebugBonusPackEnabled.Contains(_id);
            }
        }

		public float UpdateWithBonus(float valueToUpdate_)
		{
			switch(UnitType)
			{
				case BonusUnitType.Unit:
                    valueToUpdate_  += Value;
				    break;
				case BonusUnitType.Percent:
				    // Percent treats Value as a fraction of the current value: Value 0.1 on 50
				    // gives 55.
				    valueToUpdate_ += Value * valueToUpdate_;
				    break;
			}
			return valueToUpdate_;
		}
	}

	private	class BonusPackComparer : IComparer<BonusPackData>
	{
		public int Compare(BonusPackData x, BonusPackData y)
		{
			// Sorts ascending by id; ids handed out by EditorAddBonusPack lie between 0 and 31.
			return x.ID - y.ID;
		}
	}

	[SerializeField] int								_bonusPacksDataMask		= 0;
	[SerializeField] List<BonusPackData>	_bonusPacksData	= new List<BonusPackData>();

	private static RALSAVO_BonusPackManager _instance = null;
	public static RALSAVO_BonusPackManager Instance
	{
		get
		{
			return _instance;
		}
	}
	
	public List<BonusPackData> BonusPacksData
	{
		get{return _bonusPacksData;}
	}
	protected virtual void	Awake()
	{
		_instance	= this;
	}

	public bool	IsEnabled(BonusPackType type_)
	{
		foreach(BonusPackData data in _bonusPacksData)
			if(type_ == data.Type && data.Enabled ) return true;
		return false;
	}

	public float UpdateWithBonus(BonusPackType type_, float valueToUpdate_)
	{
        // Enabled packs of the type apply in list order, each to the previous result. A +5 Unit
        // pack then a 10% pack turn 50 into 55 and then 60.5, while the reverse order gives 60, so
        // EditorSortBonusPacks can change results.
        foreach(BonusPackData data in _bonusPacksData)
			if(type_ == data.Type && data.Enabled)
			    valueToUpdate_	= data.UpdateWithBonus(valueToUpdate_);
        return valueToUpdate_;
	}
	
	public int UpdateWithBonus(BonusPackType type_, int valueToUpdate_)
	{
		// Truncates toward zero only after all bonuses: 7 with a 10% bonus gives 7.7, returned as
		// 7.
		return (int)UpdateWithBonus(type_, (float)valueToUpdate_);
	}
	
	public float UpdateWithBonus(BonusPackType type_, BonusUnitType unitType_, float valueToUpdate_)
	{
		foreach(BonusPackData data in _bonusPacksData)
			if(type_ == data.Type && unitType_ ==  data.UnitType && data.Enabled)
			    valueToUpdate_	= data.UpdateWithBonus(valueToUpdate_);
		return valueToUpdate_;
	}
	
	public int UpdateWithBonus(BonusPackType type_, BonusUnitType unitType_, int valueToUpdate_)
	{
		return (int)UpdateWithBonus(type_, unitType_, (float)valueToUpdate_);
	}
    
    public float UpdateWithBonus(BonusPackType type_, float[] arrayToUpdate_, int indexToUpdate_)
	{
        // Unit packs shift the index, then Percent packs of the same type apply to the element at
        // the shifted index. For example, index 1 with a +1 Unit pack reads arrayToUpdate_[2],
        // which must exist.
        indexToUpdate_  = UpdateWithBonus(type_, BonusUnitType.Unit, indexToUpdate_);
        float   result  = UpdateWithBonus(type_, BonusUnitType.Percent, arrayToUpdate_[indexToUpdate_]);
        return result;
    }
	
	public void	EditorAddBonusPack(BonusPackType type_)
	{
		int id	= 0;
		// Finds the lowest clear bit, e.g. mask 0b1011 gives id 2.
		for( ; id < 32 && ((_bonusPacksDataMask & (1<<id)) != 0); id++) {}
		if(id == 32)
			Debug.LogWarning("Too many Bonus Packs");
		else
		{
			_bonusPacksDataMask	|= (1<<(id&31));
			_bonusPacksData.Add(new BonusPackData(id, type_));
		}
	}
	
	public void	EditorRemoveBonusPack(int i)
	{
		// Clears the removed pack's bit so its id can be handed out again.
		_bonusPacksDataMask	&= ~(1<<(_bonusPacksData[i].ID&31));
		_bonusPacksData.RemoveAt(i);
	}
	
	public void EditorRemoveAllBonusPacks()
	{
		_bonusPacksDataMask		= 0;
		_bonusPacksData.Clear();
	}
	
	public void EditorSortBonusPacks()
	{
		_bonusPacksData.Sort(new BonusPackComparer());
	}
}
