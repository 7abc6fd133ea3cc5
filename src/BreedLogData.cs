/*
 * Holds one breeding record parsed from a JSON-style dictionary: the ids of both parents and the
 * child, the cage, the names, the species, and three BirdProperties objects built from the
 * mother's, father's and child's property dictionaries. Elixir data is built only when its key is
 * present. clone makes a partial copy.
 */
using System;
using System.Collections;
using data;

public class BreedLogData
{
    public string firstParentId = null;
    public string secondParentId = null;
    public string birdsSpecie = null;
    public int userPetId = 0;
    public string parrotId = null;
    public int petCurCageId = 0;
    public string name = null;
    public string fatherName = null;
    public string motherName = null;

    public int elixirId = 0;
    public BirdProperties motherProp;
    public BirdProperties fatherProp;
    public BirdProperties childProp;
    public ElixirData elixirData;

    public BreedLogData()
    {
    }

    /// <summary>
    /// Every key read through the indexer must be present with a non-null value, because ToString
    /// or int.Parse is called on it. Only elixir_id, read through OptInt, and elixir_data, checked
    /// with Contains, may be absent.
    /// </summary>
    public BreedLogData(IDictionary curJsonObj)
    {
        firstParentId = curJsonObj["parrot_id_mother"].ToString();
        secondParentId = curJsonObj["parrot_id_father"].ToString();
        parrotId = curJsonObj["parrot_id"].ToString();
        userPetId = int.Parse(curJsonObj["user_parrot_id"].ToString());
        petCurCageId = int.Parse(curJsonObj["user_cage_id"].ToString());
        name = curJsonObj["name"].ToString();
        elixirId = util.Util.OptInt(curJsonObj, "elixir_id");
        motherProp = new BirdProperties((IDictionary) curJsonObj["mother_properties"]);
        fatherProp = new BirdProperties((IDictionary) curJsonObj["father_properties"]);
        childProp = new BirdProperties((IDictionary) curJsonObj["properties"]);
        birdsSpecie = curJsonObj["specie"].ToString();

        fatherName= curJsonObj["father_name"].ToString();
        motherName = curJsonObj["mother_name"].ToString();

        if (curJsonObj.Contains("elixir_data"))
        {

            IDictionary elixirParams = (IDictionary) curJsonObj["elixir_data"];
            elixirData = new ElixirData(elixirParams);
        }
        
    }

    /// <summary>
    /// Copies only the ids, cage, name and elixirId; species, parent names, the three
    /// BirdProperties objects and elixirData stay null in the copy.
    /// </summary>
    public BreedLogData clone()
    {
        return new BreedLogData
        {
            firstParentId = firstParentId,
            secondParentId = secondParentId,
            parrotId = parrotId,
            userPetId = userPetId,
            petCurCageId = petCurCageId,
            name = name,
            elixirId = elixirId
        };
    }
}
