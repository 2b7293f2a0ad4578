/*
 * Asset holding FAQ content edited in the Inspector: a list of categories, each with a multiline
 * title and an ordered list of parts carrying a title, body, tag and link button data.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu]
public class FaqData : ScriptableObject
{
    [Serializable]
    public class Category
    {
        [Multiline]
        public string _title;
        public List<SectionPart> _parts = new List<SectionPart>();
    }

    [Serializable]
    public class SectionPart
    {
        /// <summary>
        /// Question is the only part type defined.
        /// </summary>
        public enum PartType
        {
            Question
        }

        public PartType _type;
        [Multiline]
        public string _title;
        [Multiline]
        public string _body;
        public string _tag;
        public List<LinkButton.Data> _links = new List<LinkButton.Data>();
    }

    public List<Category> _categories = new List<Category>();
}
