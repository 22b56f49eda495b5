/*
 * Defines a fixed set of facial expression states, numbered from zero in the order listed.
 */
using UnityEngine;

public enum FacialExpression {
  /// <summary>
  /// As value zero, None is the default for unassigned fields of this type.
  /// </summary>
  None,
  Neutral,
  Happy,
  Sad,
  Crying,
  Angry,
  Bloody,
  HeadBang,
  Flushed,
  Stung,
  Flinch,
  Dead,
  BloodSpattered,
  Gassed,
  Spiders,
  Hood,
  HoodDark,
  Haircut,
  FoodFight,
  Sleeping,
  Gum,
  Squinting,
  RedEyes,
  Snap1,
  Snap2,
  Snap3,
  CryingForward,
  Decapitated,
  Worried,
  Cig,
  Kiss
}
