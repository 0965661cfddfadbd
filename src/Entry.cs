/*
 * Entry holds one blog post's id, title, body, timestamps, privacy flag and labels. Entries sort
 * by published time through CompareTo. Equals requires an exact match, including label order,
 * while Equivalence accepts labels in any order and created and published times up to 20 seconds
 * apart, and skips entryID and updated. Every constructor creates an empty labels list, so the
 * comparison methods can read labels.Count directly.
 */
using System;
using System.Collections.Generic;

 

namespace blog2blog
{
    public class Entry : IComparable
    {
           
        //fields
        public string entryID;
        public string title;
        public string body;
        public DateTime created;
        public DateTime published;
        public DateTime updated;
        public Boolean privateentry;
        public Boolean selectedForAction;
        public List<string> labels;

        //constructors
        public Entry(int eID, string titleIn, string bodyIn, DateTime createdIn,
            DateTime publishedIn, DateTime updatedIn)
        {
            // The int id is stored as its decimal string, so both constructors fill the same
            // string field.
            entryID = eID.ToString();
            title = titleIn;
            body = bodyIn;
            created = createdIn;
            published = publishedIn;
            updated = updatedIn;
            // Only the parameterized constructors mark an entry as selected; the parameterless one
            // leaves it false.
            selectedForAction = true;
            labels = new List<string>();
        }

        public Entry(string eID, string titleIn, string bodyIn, DateTime createdIn,
            DateTime publishedIn, DateTime updatedIn)
        {
            entryID = eID.ToString();
            title = titleIn;
            body = bodyIn;
            created = createdIn;
            published = publishedIn;
            updated = updatedIn;
            selectedForAction = true;
            labels = new List<string>();
        }
        public Entry()
        {
            labels = new List<string>();
        }


        public int CompareTo(object obj)
        {
            if (obj is Entry)
            {
                Entry temp = (Entry)obj;
                // An entry published earlier gives a negative result, so sorting puts the oldest
                // published entry first.
                return this.published.CompareTo(temp.published);
            }
            // Any argument that is not an Entry, null included, throws instead of returning a
            // result.
            throw new ArgumentException("object is not an Entry");
        }


        public override bool Equals(object obj)
        {
            if (obj == null)
                return false;

            Entry entryObj = obj as Entry;
            if (entryObj == null)
                return false;

            // Labels are compared position by position, so the same labels in a different order
            // make Equals false.
            if (entryObj.labels.Count != labels.Count)
                return false;
            for (int i = 0; i < entryObj.labels.Count; i++)
            {
                if(!labels[i].Equals(entryObj.labels[i]))
                    return false;
            }
            // Unlike Equivalence, this also requires matching entryID and updated.
            return entryID.Equals(entryObj.entryID) && body.Equals(entryObj.body)
                  && created.Equals(entryObj.created)
                            && privateentry.Equals(entryObj.privateentry)
                            && title.Equals(entryObj.title)
                            && published.Equals(entryObj.published)
                            && updated.Equals(entryObj.updated);

           

        }

        public bool Equivalence(Entry other)
        {

            if (other == null)
                return false;

            if (other.labels.Count != labels.Count)
                return false;

            for (int i = 0; i < other.labels.Count; i++)
            {
                // Each of other's labels must appear somewhere in this list, in any order.
                if(!labels.Contains(other.labels[i]))
                    return false;
            }
            TimeSpan createdDifference = created - other.created;
            TimeSpan publishedDifference = published - other.published;

            // The difference is made absolute so argument order does not matter: 12:00:00 against
            // 12:00:25 is 25 seconds and fails, while 12:00:15 passes.
            if (createdDifference < new TimeSpan(0))
                createdDifference = createdDifference.Negate();
            if (createdDifference > new TimeSpan(0, 0, 20))
                return false;
            if (publishedDifference < new TimeSpan(0))
                publishedDifference = publishedDifference.Negate();
            if (publishedDifference > new TimeSpan(0, 0, 20))
                return false;

            return  body.Equals(other.body)
                            && privateentry.Equals(other.privateentry)
                            && title.Equals(other.title);
                            
        }


        public bool Equals(Entry p)
        {
            // Casting to object calls the override above, not this overload again.
            return this.Equals((object)p);
        }
    }
}
