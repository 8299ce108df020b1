/*
 * Holds one collected card (its season, tree, image number and resolved sprite path) and
 * CardRecord, which pairs a date with a list of reserved hours.
 */
using UnityEngine;

//卡片类
public class Card
{
	private string [] qa;
	public Season my_season { get; private set; }
	public Tree my_tree { get; private set; }
	public string my_image_path { get; private set; }
	public int card_index { get; private set; }

	public Card(Season season, Tree tree, int image_index, params string[] queation_answers)
	{
		// Image number 991 selects the card-back sprite; any other number builds the same
		// "Cards/<tree>0<n>" path that AddCard checks.
		if (image_index == 991)
		{
			my_image_path = "Cards/Back01";
		}
		else
		{
			my_image_path = "Cards/" + tree.ToString() + "0" + image_index.ToString();
		}
		card_index = image_index;
		my_season = season;
		my_tree = tree;
		qa = queation_answers;
	}

	public Sprite GetMySprite()
	{
		// Loads from Resources on every call; nothing is cached.
		return Resources.Load<Sprite>(my_image_path);
	}
}

public class CardRecord
{
	public System.DateTime my_date;
	public int[] reserved_hours;
	public bool reserved_but_not_get_card;

	public CardRecord(System.DateTime date, params int[] hours)
	{
		my_date = date;
		reserved_hours = hours;
		reserved_but_not_get_card = true;
	}
}
