/*
 * Declares an enemy attack that adds nothing to the EnemyAttack base class.
 */
using UnityEngine;

public class EnemyAttackDirectAttack : EnemyAttack
{
}
