/*
 * Keeps a static, global inventory: a count array indexed by block id, plus a list giving the
 * display order of held blocks. SetAmountRaw changes counts and keeps the order list in step,
 * dropping a block at zero or below and appending a newly held one at the end. The public mutators
 * then redraw the UI slots. UpdateInvSlots writes the stacks from GetItems into the slot objects
 * in order and clears the rest. It then either refreshes crafting recipes or flags them for later,
 * depending on whether the full inventory is open. ItemStack pairs a block with an amount.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class Inventory {

    /// <summary>
    /// Indexed by Block.id, so ids must fall in 0..255.
    /// </summary>
    public static int[] quantities = new int[256];
    public static List<Block> order = new List<Block>();
    public static GameObject[] invSlots;

    public static List<ItemStack> GetItems() {
        List<ItemStack> list = new List<ItemStack>();
        for (int i = 0; i < order.Count; i++) {
            Block block = order[i];
            int amount = GetAmount(block);
            if (amount > 0) {
                list.Add(new ItemStack(block, amount));
            }
        }
        return list;
    }

    public static int GetAmount(Block type) {
        return quantities[type.id];
    }

    public static void SetAmountRaw(Block type, int amount) {
        //does not update UI
        quantities[type.id] = amount;
        if (amount <= 0) {
            order.Remove(type);
        } else {
            if (!order.Contains(type)) {
                order.Add(type);
            }
        }
    }

    public static void SetAmount(Block type, int amount) {
        SetAmountRaw(type, amount);
        UpdateInvSlots();
    }

    /// <summary>
    /// A held block moves to index 0; one with no count is only dropped from the order.
    /// </summary>
    public static void BringToFront(Block type) {
        order.Remove(type);
        if (GetAmount(type) > 0) {
            order.Insert(0, type);
        }
        UpdateInvSlots();
    }

    public static void BringToSecond(Block type) {
        order.Remove(type);
        if (GetAmount(type) > 0) {
            // Min keeps the index valid: with the list empty after removal, the block goes to
            // index 0.
            order.Insert(Mathf.Min(1, order.Count), type);
        }
        UpdateInvSlots();
    }

    public static void UpdateInvSlots() {
        List<ItemStack> list = GetItems();
        for (int i = 0; i < invSlots.Length; i++) {
            GameObject slot = invSlots[i];

            // Each slot object must have children named Name, Amount and Image.
            GameObject nameObject = slot.transform.Find("Name").gameObject;
            GameObject amountObject = slot.transform.Find("Amount").gameObject;
            GameObject imageObject = slot.transform.Find("Image").gameObject;
            
            
            string blockName = String.Empty;
            string amount = String.Empty;
            Sprite icon = Block.nothingIcon;
            
            Color color = Color.clear;
            // Slots past the last stack get an empty name, the nothing icon and a clear colour.
            if (i < list.Count) {
                ItemStack stack = list[i];
                blockName = stack.type.iconName;
                // The count text is shown only for stacks larger than one.
                if (stack.amount > 1) {
                    amount = stack.amount.ToString();
                }
                icon = stack.type.iconSprite;
                color = Color.white;
            }
            
            nameObject.GetComponent<Text>().text = blockName;
            amountObject.GetComponent<Text>().text = amount;
            imageObject.GetComponent<Image>().sprite = icon;
            imageObject.GetComponent<Image>().color = color;

            //only refresh crafting shit here since this is called whenever invntory is opened or closed or actually manipulated
            if (Controls.fullInvOpen) {
                Crafting.UpdateRecipes();
            } else {
                Crafting.requestRefresh = true;
            }
        }
    }

}

public class ItemStack {
    public Block type;
    public int amount;
    public byte blockData;

    public ItemStack(Block type, int amount) {
        this.type = type;
        this.amount = amount;
    }

}
