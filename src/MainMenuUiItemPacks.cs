/*
 * At Start, builds one row per item pack from the static game data and passes each row its pack by
 * index.
 */
using System.Collections.Generic;
using CaltaTix.Legion;
using CaltaTix.Legion.Dom;
using UnityEngine;

public class MainMenuUiItemPacks : LegionBehaviour
{
#pragma warning disable 0649
    [SerializeField] private GameObject _template;
    [SerializeField] private Transform _container;
#pragma warning restore 0649

    private void Start()
    {
        List<ItemPack> itemPacks = CoreModel.StaticGameData.ItemPacks;
        GameObjectUtils.SetListElementCount(itemPacks.Count, _container, _template);

        // The loop is bounded by childCount, which must equal itemPacks.Count after the resize
        // above, or itemPacks[i] goes out of range.
        for (int i = 0; i < _container.childCount; ++i)
        {
            Transform child = _container.GetChild(i);
            ItemPackElementUi element = child.GetComponent<ItemPackElementUi>();
            element.SetData(itemPacks[i]);
        }
    }

    private void Update()
    {
    }
}
