/*
 * Keeps registered characters grouped by faction number, hides cullable characters far from the
 * player and shows them again when the player comes back within range, and finds AI nodes around a
 * point so a sound reaches the characters on them. The static instance is set in OnEnable and read
 * through getInstance. Start creates the lists and starts the culling loop, which walks Factions
 * every five seconds, so characters registered later are handled on its next pass.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using UnityEngine.AI;

public class AIManager : MonoBehaviour {
    /// <summary>
    /// The outer index is the faction number, and each inner list holds that faction's characters.
    /// </summary>
    public List<List<Character>> Factions;

    public List<Character> culledCharacters;

    CoverPoint[] ref_coverPoints;
    static AIManager instance;

    void OnEnable(){
        instance = this;
    }
    // Use this for initialization
    void Start()
    {
        ref_coverPoints = FindObjectsOfType<CoverPoint>();

        if (Factions == null) {
            Factions = new List<List<Character>>();
        }

        culledCharacters = new List<Character>();

        // Characters are culled at 200 units from the player.
        StartCoroutine(CullCharacters(200));
    }

    public static AIManager getInstance(){
        return instance;
    }

    public void CleanUp(){
        Factions.Clear();
        culledCharacters.Clear();
    }

    /// <summary>
    /// Runs for the life of the component. With 200, an active cullable character 250 units away is
    /// hidden and added to culledCharacters, while one 150 units away is set active whether or not
    /// culling hid it. Nothing is checked while no player exists.
    /// </summary>
    public IEnumerator CullCharacters(float distance) {
        while (true) {
            foreach (List<Character> Faction in Factions) {
                foreach (Character c in Faction) {
                    if (c.bAllowCulling && GameManager.GetPlayer()) {
                        if (Vector3.Distance(GameManager.GetPlayer().transform.position, c.transform.position) > distance) {
                            if (c.gameObject.activeSelf) {
                                culledCharacters.Add(c);
                                c.gameObject.SetActive(false);
                            }
                        }
                        else {
                            culledCharacters.Remove(c);
                            c.gameObject.SetActive(true);
                        }
                    }
                }
            }

            yield return new WaitForSeconds(5f);
        }
    }

    public List<AINode> FindNodesInRange(Vector3 _pos, float _range){
        // Only colliders on layers in the game manager's AI node mask are found, and those without
        // an AINode component are skipped.
        Collider[] ref_AINodes = Physics.OverlapSphere(_pos, _range, GameManager.getInstance().AINodesMask);
        List<AINode> ref_neighborNodes = new List<AINode>();
        for (int i = 0; i < ref_AINodes.Length; i++)
        {
            AINode node = ref_AINodes[i].GetComponent<AINode>();
            if (node){
                ref_neighborNodes.Add(node);
            }
        }
        return ref_neighborNodes;
    }

    public void RegisterNewCharacter(Character _newEnemy){
        // Characters with a negative faction number are not tracked.
        if (_newEnemy.GetFaction() < 0) {
            return;
        }

        if (Factions == null) {
            Factions = new List<List<Character>>();
        }

        // Grows the outer list to fit the faction number: registering faction 2 into an empty list
        // adds three lists, for factions 0, 1 and 2.
        while (Factions.Count <= _newEnemy.GetFaction()) {
            Factions.Add(new List<Character>());
        }

        Factions[_newEnemy.GetFaction()].Add(_newEnemy);
    }

    public void RegisterNewCharacter(FirstPersonCharacter _newPLayer) {
        if (_newPLayer.GetFaction() < 0) {
            return;
        }

        if (Factions == null) {
            Factions = new List<List<Character>>();
        }

        while (Factions.Count <= _newPLayer.GetFaction()) {
            Factions.Add(new List<Character>());
        }

        Factions[_newPLayer.GetFaction()].Add(_newPLayer);
    }

    public void RemoveCharacter(Character _removeChar){

        // A faction number outside the list has nothing to remove.
        if (_removeChar.GetFaction() < 0 || _removeChar.GetFaction() >= Factions.Count) {
            return;
        }

        Factions[_removeChar.GetFaction()].Remove(_removeChar);
    }

    public void CreateAISound(Vector3 _pos, float _range, SOUNDTYPE _soundType = SOUNDTYPE.INTEREST, int _faction = -1)
    {
        // Only characters attached to AI nodes inside the sphere hear the sound.
        List<AINode> ref_aiNodes = FindNodesInRange(_pos, _range);
        foreach (AINode node in ref_aiNodes)
        {
            if (node.character)
            {
                node.character.HearSound(_pos, _range, _soundType);
            }
        }
    }
}
