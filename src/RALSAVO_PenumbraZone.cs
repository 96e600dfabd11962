/*
 * Tracks shadows inside this trigger sphere, raising each shadow's OutsideFogCount on entry and
 * lowering it on exit, with a list so that disabling the zone undoes every increment it made.
 */
using UnityEngine;
using System.Collections.Generic;

[RequireComponent (typeof(SphereCollider))]
[AddComponentMenu("Scripts/Interactions/RALSAVO_PenumbraZone")]
public class RALSAVO_PenumbraZone : MonoBehaviour
{
  public LayerMask layer;
  
  private List<RALSAVO_BasicShadow> _shadowsList;

  // Use this for initialization
  void Awake ()
  {
    _shadowsList = new List<RALSAVO_BasicShadow> ();
  }
  
  void OnTriggerEnter(Collider other_) {
    RALSAVO_BasicShadow shadow = RALSAVO_BasicShadow.GetShadow(other_.gameObject);
    if (shadow) {
      _shadowsList.Add (shadow);
      shadow.OutsideFogCount++;
    }
  }
  
  void OnTriggerExit(Collider other_) {
    RALSAVO_BasicShadow shadow = RALSAVO_BasicShadow.GetShadow(other_.gameObject);
    if (shadow) {
      // The count is lowered only for entries this zone added, so a shadow that entered twice is
      // released twice.
      if (_shadowsList.Remove (shadow))
        shadow.OutsideFogCount--;
    }
  }
  
  void OnDisable() {
    foreach (RALSAVO_BasicShadow shadow in _shadowsList) {
      shadow.OutsideFogCount--;
    }
    _shadowsList.Clear ();
  }
}
