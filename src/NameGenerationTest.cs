/*
 * Connects name generation to UI fields. The stored gender and name type select which
 * NameGenerator method produces each part of the name. The result is kept in firstName or lastName
 * and copied into the matching InputField when one is assigned. SetGender and SetNameType turn
 * integer indices into the enums, and the Set and Get methods let other code read or overwrite the
 * state. GenerateFullName generates both parts in turn and prints them.
 */
using UnityEngine;
using UnityEngine.UI;

public class NameGenerationTest : MonoBehaviour 
{
	public NameGenerator.Gender gender;
	public NameGenerator.NameType nameType;

	public string 				firstName = string.Empty;
	public string 				lastName = string.Empty;

	public InputField 			firstNameInput;
	public InputField 			lastNameInput;

	void Start () 
	{
		
	}

	public void GenerateFullName()
	{
		GenerateFirstName();
		GenerateLastName();

		print(firstName + " " + lastName);
	}
	
	/// <summary>
	/// Every name type has a first-name generator; Silly and any unlisted value fall through to
	/// SillyFirstName.
	/// </summary>
	public void GenerateFirstName () 
	{
		if(nameType == NameGenerator.NameType.Real)
		{
			firstName = NameGenerator.RealFirstName(gender);
		}
		else if(nameType == NameGenerator.NameType.Fantasy)
		{
			firstName = NameGenerator.FantasyName(gender, false, false);
		}
		else if(nameType == NameGenerator.NameType.Dog)
		{
			firstName = NameGenerator.AnimalNameDog();
		}
		else if(nameType == NameGenerator.NameType.Cat)
		{
			firstName = NameGenerator.AnimalNameCat();
		}
		else if(nameType == NameGenerator.NameType.Bird)
		{
			firstName = NameGenerator.AnimalNameBird();
		}
		else if(nameType == NameGenerator.NameType.Fish)
		{
			firstName = NameGenerator.AnimalNameFish();
		}
		else if(nameType == NameGenerator.NameType.Reptile)
		{
			firstName = NameGenerator.AnimalNameReptile();
		}
		else if(nameType == NameGenerator.NameType.Animal)
		{
			firstName = NameGenerator.AnimalNameAll();
		}
		else
		{
			firstName = NameGenerator.SillyFirstName();
		}

		if(firstNameInput != null)
		{
			firstNameInput.text = firstName;
		}
	}
	
	/// <summary>
	/// Only Real, Fantasy and Silly have last names; the animal types get an empty last name, which
	/// also leaves lastNameInput showing its previous text.
	/// </summary>
	public void GenerateLastName () 
	{
		if(nameType == NameGenerator.NameType.Real)
		{
			lastName = NameGenerator.RealLastName();
		}
		else if(nameType == NameGenerator.NameType.Fantasy)
		{
			lastName = NameGenerator.FantasyLastName();
		}
		else if(nameType == NameGenerator.NameType.Silly)
		{
			lastName = NameGenerator.SillyLastName();
		}
		else
		{
			lastName = string.Empty;
		}

		if(lastNameInput != null && lastName.Length > 0)
		{
			lastNameInput.text = lastName;
		}
	}

	public void SetFirstName(string n)
	{
		firstName = n;
	}

	public void SetLastName(string n)
	{
		lastName = n;
	}

	/// <summary>
	/// Maps 0 to Both and 1 to Male; every other value, negative or above 2, becomes Female.
	/// </summary>
	public void SetGender(int value)
	{
		if(value == 0)
		{
			gender = NameGenerator.Gender.Both;
		}
		else if(value == 1)
		{
			gender = NameGenerator.Gender.Male;
		}
		else // = 2
		{
			gender = NameGenerator.Gender.Female;
		}
	}

	public NameGenerator.Gender GetGender()
	{
		return gender;
	}

	/// <summary>
	/// Indices 0 to 8 follow the order Real, Fantasy, Dog, Cat, Bird, Fish, Reptile, Animal, Silly;
	/// anything else falls back to Real.
	/// </summary>
	public void SetNameType(int value)
	{
		if(value == 0)
		{
			nameType = NameGenerator.NameType.Real;
		}
		else if(value == 1)
		{
			nameType = NameGenerator.NameType.Fantasy;
		}
		else if(value == 2)
		{
			nameType = NameGenerator.NameType.Dog;
		}
		else if(value == 3)
		{
			nameType = NameGenerator.NameType.Cat;
		}
		else if(value == 4)
		{
			nameType = NameGenerator.NameType.Bird;
		}
		else if(value == 5)
		{
			nameType = NameGenerator.NameType.Fish;
		}
		else if(value == 6)
		{
			nameType = NameGenerator.NameType.Reptile;
		}
		else if(value == 7)
		{
			nameType = NameGenerator.NameType.Animal;
		}
		else if(value == 8)
		{
			nameType = NameGenerator.NameType.Silly;
		}
		else
		{
			nameType = NameGenerator.NameType.Real;
		}
	}

	public NameGenerator.NameType GetNameType ()
	{
		return nameType;
	}
}
