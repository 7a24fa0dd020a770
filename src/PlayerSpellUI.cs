/*
 * Each frame, fills the icon slots in order with the spells that act on this side and hides the
 * slots left over.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PlayerSpellUI : MonoBehaviour
{
	[SerializeField]
	private List<Image> spellIcons;

	[SerializeField]
	private int playerSide;

	private void Update()
	{
		if (GameManager.Instance)
		{
			// A spell acts on this side if it belongs to this side and affects its owner, or
			// belongs to the other side and does not; spells beyond the slot count are not shown.
			List<Spell> playerSpells = GameManager.Instance.GetGameState().spells.FindAll((Spell s) => (s.playerSide == this.playerSide && s.affectOwner) || (s.playerSide != this.playerSide && !s.affectOwner));
			for (int i = 0; i < this.spellIcons.Count; i++)
			{
				this.spellIcons[i].sprite = ((i < playerSpells.Count) ? playerSpells[i].iconSprite : null);
				this.spellIcons[i].enabled = (i < playerSpells.Count);
			}
		}
	}
}
