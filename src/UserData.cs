/*
 * Serializable user profile of answered flag, age and gender, mirrored to PlayerPrefs under three
 * keys. Age -1 and Genre.none mean unset. Stored data is read back only when the answered key
 * holds a non-zero value.
 */
using System;
using UnityEngine;
using UnityEngine.Events;

[Serializable]
public class UserData
{
	/// <summary>
	/// Genero
	/// </summary>
	public enum Genre
	{
		female,
		male,
		other,
		none
	}
		
	public bool Answered;

	public int Age = -1;
	public Genre Gender = Genre.none;

	public const string kAnswered = "user_init";
	public const string kAge= "user_age";
	public const string kGender = "user_gender";

	public UnityAction OnAnswered = null;

	public void SetAge(int age)
	{
		Age = age;
	}
	public void SetGender(Genre gender)
	{
		Gender = gender;
	}
	public void SetAnswered(bool answered)
	{
		Answered = answered;
	}
	public void SetData(int age,Genre gender,bool answered)
	{
		SetAge(age);
		SetGender(gender);
		SetAnswered(answered);
	}

	/// <summary>
	/// Unlike the three-argument overload, this copy also writes to PlayerPrefs.
	/// </summary>
	public void SetData(UserData data)
	{
		SetAge(data.Age);
		SetGender(data.Gender);
		SetAnswered(data.Answered);
		SaveToPlayerPrefs();
	}

	/// <summary>
	/// Matches enum names exactly and case-sensitively; any other text, e.g. Female, maps to none.
	/// </summary>
	static Genre GetGenreFromString(string genre)
	{

		if (genre.Equals(Genre.female.ToString())) {
			return UserData.Genre.female;
		}
		else if (genre.Equals(Genre.male.ToString())) {
			return UserData.Genre.male;
		}
		else if (genre.Equals(Genre.other.ToString())) {
			return UserData.Genre.other;
		}
		else if (genre.Equals(Genre.none.ToString())) {
			return UserData.Genre.none;
		} else {
			return UserData.Genre.none;
		}
	}

	/// <summary>
	/// Resets memory only; the stored PlayerPrefs values remain.
	/// </summary>
	public void ClearData()
	{
		Debug.Log("clearing user data");
		Answered = false;
		Gender = Genre.none;
		Age = -1;
	}

	public bool AssignFromPlayerPrefs()
	{
		// When unanswered, returns false and leaves the current fields unchanged.
		if (PlayerPrefs.HasKey(kAnswered) && PlayerPrefs.GetInt(kAnswered) != 0) {
			Age = PlayerPrefs.GetInt(kAge, -1);
			Gender = GetGenreFromString(PlayerPrefs.GetString(kGender, Genre.none.ToString()));
			Answered = true;
			return true;
		}
		else
			return false;
	}

	public void SaveToPlayerPrefs()
	{
		PlayerPrefs.SetInt(kAge, Age);
		// Stored as the enum name, e.g. male, which GetGenreFromString parses back.
		PlayerPrefs.SetString(kGender, Gender.ToString());
		// Saving Answered as false makes later reads ignore the stored age and gender; e.g. a
		// saved age of 7 reads back as -1 through FromPlayerPrefs.
		PlayerPrefs.SetInt(kAnswered, Answered ? 1 : 0);
	}

	public static UserData FromPlayerPrefs()
	{
		UserData data = new UserData();

		if (PlayerPrefs.HasKey(kAnswered) && PlayerPrefs.GetInt(kAnswered) != 0) {
			data.Age = PlayerPrefs.GetInt(kAge, -1);
			data.Gender = GetGenreFromString(PlayerPrefs.GetString(kGender, Genre.none.ToString()));
			data.Answered = true;
		}
		else {
			data.Age = -1;
			data.Gender = Genre.none;
			data.Answered = false;			
		}

		return data;
		
	}
}
