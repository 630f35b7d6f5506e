/*
 * Spawns a pooled level-up item just ahead of a player each time the hub reports a level-up, and
 * skips players that are not visible.
 */
using Data;
using EditorExtensions.Attributes;
using Harvesters;
using Pooling;
using UniRx;
using UnityEngine;
using Visibility;

namespace UI.InGame.LevelUp
{
    public class LevelUpPanel : MonoBehaviour
    {

        [SerializeField] private float _forwardDistanceOffset = 1;
        [SerializeField] private GameObject _levelUpItem;
        private void Awake()
        {
            Hub.PlayerLevelUp.Subscribe(SpawnItem).AddTo(this);
        }

        private void SpawnItem(HarvesterMachine player)
        {
            if (!player.IsVisible())
            {
                return;
            }
            // The item is placed _forwardDistanceOffset units along the player's forward vector
            // from its position.
            Vector3 pos = player.Position + (player.Forward * _forwardDistanceOffset);
            LevelUpItem item  = _levelUpItem.Pool<LevelUpItem>();
            item.Detach();
            item.Init(pos);
        }
    }
}
