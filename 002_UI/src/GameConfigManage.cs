/*
 * Holds a serialized GameConfig on a scene object, whose construction sets GameConfig.Instance.
 */
using UnityEngine;

public class GameConfigManage : MonoBehaviour
{
    [SerializeField] private GameConfig config;
}
