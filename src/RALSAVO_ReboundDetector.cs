/*
 * Finds the next shadow for a rebounding attack. It gathers enemy and boss shadows inside a sphere
 * of Radius around the detector's ground position, leaving out every shadow recorded through
 * AddPreviousTarget. FindNewTarget then ranks the live candidates with the creator's priority
 * table and breaks ties by horizontal distance. Creator and Radius must be set first, and
 * ClearPreviousTargets resets the exclusions for a new chain.
 */
using UnityEngine;
using System.Collections.Generic;

[AddComponentMenu("Scripts/Companions/RALSAVO_ReboundDetector")]
public class RALSAVO_ReboundDetector : MonoBehaviour
{
    private RALSAVO_BasicShadow _target;
    public RALSAVO_BasicShadow Target
    {
        get
        {
            return _target;
        }
        set
        {
            _target = value;
        }
    }

    private RALSAVO_BasicCompanion _creator;
    public RALSAVO_BasicCompanion Creator
    {
        get
        {
            return _creator;
        }
        set
        {
            _creator = value;
        }
    }

    private float _radius;
    public float Radius
    {
        get
        {
            return _radius;
        }
        set
        {
            _radius = value;
        }
    }

    private List<RALSAVO_BasicShadow> _proximityList = new List<RALSAVO_BasicShadow>();
    public List<RALSAVO_BasicShadow> ProximityList
    {
        get
        {
            // Reading this property runs a new physics query each time.
            UpdateProximityList();

            return _proximityList;
        }
    }

    //Liste des cibles déjà touchées durant les rebonds
    private List<RALSAVO_BasicShadow> _previousTargets = new List<RALSAVO_BasicShadow>();

    //Layers
    private int _layerEnemy;
    private int _layerBoss;
    private int _layerIceBoss;


    public void AddPreviousTarget(RALSAVO_BasicShadow shadow)
    {
        _previousTargets.Add(shadow);
    }
    //Raz du rebond
    public void ClearPreviousTargets()
    {
        _previousTargets.Clear();
    }

    #region Unity events
    protected void Awake()
    {
        // Layer numbers are resolved once here; NameToLayer returns -1 for a name that does not
        // exist.
        _layerEnemy = LayerMask.NameToLayer("Enemy");
        _layerBoss = LayerMask.NameToLayer("Boss");
        _layerIceBoss = LayerMask.NameToLayer("IceBoss");
    }
    #endregion

    public bool FindNewTarget()
    {
        // Lower priority values win. Starting at 10 means a priority of 10 can only be taken
        // through the distance branch, and values above 10 are never chosen.
        float distCandidate = 10000.0f;
        float distTarget;
        int priorityCandidate = 10;
        int priorityTarget;

        //Actualisation de la liste de proximité
        UpdateProximityList();

        //Raz de la cible actuelle
        _target = null;

        //Parcours des proximity pour connaitre le plus prioritaire
        foreach (RALSAVO_BasicShadow shadow in _proximityList)
        {
            //Candidat?
            if (shadow.Active && shadow.Life > 0 && ((!shadow.Flying || _creator.CanTouchFlying)))
            {
                //Priorité de la cible candidate
                if (shadow.gameObject.layer == _layerBoss || shadow.gameObject.layer == _layerIceBoss)
                {
                    // Boss and IceBoss layers are classed first, then flying shadows, then armored
                    // ones as Physical, and anything else counts as Lighting.
                    priorityTarget = _creator.PrioritiesDict[PriorityType.Boss];
                }
                else if (shadow.Flying)
                {
                    priorityTarget = _creator.PrioritiesDict[PriorityType.Flying];
                }
                else if (shadow.Armor > 0)
                {
                    priorityTarget = _creator.PrioritiesDict[PriorityType.Physical];
                }
                else
                {
                    priorityTarget = _creator.PrioritiesDict[PriorityType.Lighting];
                }

                //La cible candidate est-elle prioritaire?
                if (priorityTarget < 0)
                {
                    // A negative priority excludes that category entirely.
                    continue;
                }
                else if (priorityTarget == 0)
                {
                    // Priority 0 takes the first such shadow found and stops the search, ignoring
                    // distance.
                    _target = shadow;
                    break;
                }
                else if (priorityTarget < priorityCandidate)
                {
                    _target = shadow;
                    priorityCandidate = priorityTarget;

                    // The detector's height is replaced by the shadow's, so only the horizontal
                    // offset counts, and the distance stays squared; a detector at (0, 5, 0) and a
                    // shadow at (3, 0, 4) give 25.
                    Vector3 mytarget = this.transform.position;
                    mytarget.y = shadow.transform.position.y;
                    distTarget = Vector3.SqrMagnitude(shadow.transform.position - mytarget);
                    distCandidate = distTarget;
                }
                //La cible à la même priorité, on choisit le plus proche
                else if (priorityTarget == priorityCandidate)
                {
                    Vector3 mytarget = this.transform.position;
                    mytarget.y = shadow.transform.position.y;
                    distTarget = Vector3.SqrMagnitude(shadow.transform.position - mytarget);

                    // A shadow of equal priority replaces the current pick only when it is
                    // strictly closer.
                    if (distTarget < distCandidate)
                    {
                        _target = shadow;
                        distCandidate = distTarget;
                    }
                }
            }
        }

        // False when no candidate passed, which leaves Target null.
        return _target != null;
    }

    private void UpdateProximityList()
    {
        _proximityList.Clear();

        //Recherche de tous les shadow dans le périmètre
        Vector3 position = transform.position;
        // The sphere is centred at y = 0 rather than at the detector's own height.
        position.y = 0.0f;
        Collider[] colliders = Physics.OverlapSphere(position, _radius);
        foreach (Collider collider in colliders)
        {
            // Only colliders on the Enemy or Boss layers are kept, and shadows already hit in this
            // chain are skipped.
            if (collider.gameObject.layer == _layerEnemy || collider.gameObject.layer == _layerBoss)
            {
                RALSAVO_BasicShadow shadow = RALSAVO_BasicShadow.GetShadow(collider.gameObject);
                if (shadow && !_previousTargets.Contains(shadow))
                {
                    _proximityList.Add(shadow);
                }
            }
        }
    }
}
