/*
 * Fills character buttons at startup. Each panel in AllPanels creates its buttons, and each
 * button's ShowImageOnButtons gets an icon, a character id, an upgrade id and the shared
 * specification view, all taken from saved data. Epic panels look up SaveData.EpicCharacters by
 * button position. Other panels go through the panel's index list into SaveData.CharacterIDs. The
 * icon is the team A or team B icon of that character's meta entry, chosen by the saved team type.
 */
using System.Collections.Generic;
using UnityEngine;
using PathologicalGames;
using System;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class ButtonsInstantiateManager : MonoBehaviour 
{
	public InstantiateButtons[] AllPanels;
	public ShowSpecificationOfArmyMan specification;
	public GameObject Locked;

	List<GameObject> Objs;
	List<int> indices;

	private ClassContainer Container;

	private int b;
	private int c;

	// Use this for initialization
	void Start ()
	{
		Container = GetComponent<ClassContainer>();

		for(int h = 0; h < AllPanels.Length; h++)
		{
			Objs = AllPanels[h].InitiateObjects();
			indices = AllPanels[h].index;
			print(indices.Count + "   " + Objs.Count);

			// indices must hold at least Objs.Count entries, or indices[x] below throws out of
			// range.
			for (int x = 0; x < Objs.Count; x++)
			{
				// Epic buttons also receive their position and the Locked object, and their
				// upgrade id is always 0.
				if (AllPanels[h].type == CharacterTypes.Epic)
				{
					b = SaveData.Instance.EpicCharacters[x].CharacterID;
					if (SaveData.Instance.Type == TeamType.Warriors)
					{
						Objs[x].GetComponent<ShowImageOnButtons>().picture = GameMeta.GetMetaList()[b].IconTeamA;
					}
					else if (SaveData.Instance.Type == TeamType.Mob)
					{
						Objs[x].GetComponent<ShowImageOnButtons>().picture = GameMeta.GetMetaList()[b].IconTeamB;
					}

					Objs[x].GetComponent<ShowImageOnButtons>().characterId = b;
					Objs[x].GetComponent<ShowImageOnButtons>().UpgradeId = 0;
					Objs[x].GetComponent<ShowImageOnButtons>().x = x;
					Objs[x].GetComponent<ShowImageOnButtons>().specification = specification;
					Objs[x].GetComponent<ShowImageOnButtons>().Locked = Locked;


				}
				else
				{
					
					b = SaveData.Instance.CharacterIDs[indices[x]].CharacterID;
					c = SaveData.Instance.CharacterIDs[indices[x]].UpgradeID;

					// If the team type is neither Warriors nor Mob, the picture is left as it was.
					if (SaveData.Instance.Type == TeamType.Warriors)
					{
						Objs[x].GetComponent<ShowImageOnButtons>().picture = GameMeta.GetMetaList()[b].IconTeamA;
					}
					else if (SaveData.Instance.Type == TeamType.Mob)
					{
						Objs[x].GetComponent<ShowImageOnButtons>().picture = GameMeta.GetMetaList()[b].IconTeamB;
					}
					
					Objs[x].GetComponent<ShowImageOnButtons>().characterId = b;
					Objs[x].GetComponent<ShowImageOnButtons>().UpgradeId = c;
					Objs[x].GetComponent<ShowImageOnButtons>().specification = specification;
				}
			}
		}	
	}
}
