/*
 * Hands out display names for AI players from a fixed list, walking it in a shuffled order. Init
 * seeds Unity's random generator from the system tick count and then shuffles the list in place,
 * so the order can differ between runs. GetRandomName then steps through that order with an index
 * that wraps around, so a name comes back only after the whole list has been used, apart from the
 * few entries that appear twice in the list itself.
 */
using System;
using System.Linq;
using UnityEngine;

namespace Core.Utils
{
    public class RandomAINameManager : MonoSingleton<RandomAINameManager>
    {
        protected override void Init()
        {
            // Seeding from the tick count before the shuffle keeps the generator from starting at
            // the same state on every launch.
            UnityEngine.Random.InitState(System.Environment.TickCount);
            m_nameList.Shuffle();
        }

        public string GetRandomName()
        {
            // No randomness happens here; the result depends only on the shuffled order and the
            // current position.
            string name = m_nameList[m_currentIndex];
            m_currentIndex++;
            // Wrap-around: once the last entry has been returned, the index goes back to 0, so the
            // next call returns the first name in the shuffled order again.
            if (m_currentIndex >= m_nameList.Length)
                m_currentIndex = 0;
            return name;
        }
        /// <summary>
        /// Latin, Chinese, Japanese and Korean names plus nicknames; the shuffle in Init reorders
        /// this array in place.
        /// </summary>
        private string[] m_nameList = { "Aiden", "Alex", "Alexander", "Andrew", "Angel", "Anthony",
            "Austin", "Benjamin", "Brandon", "Brayden", "Caden", "Caleb", "Cameron", "Carter", "Christian", "Chris",
            "Connor", "Daniel", "David", "Dylan", "Elijah", "Ethan", "Evan", "Gabriel", "Gavin", "Hunter", "Isaac", 
            "Isaiah", "Jack", "Jackson", "Jacob", "James", "Jayden", "John", "Johnny", "Jordan", "Joseph", "Joshua",
            "Justin", "Landon", "Leo", "Liam", "Logan", "Lucas", "Luke", "Mason", "Matthew", "Michael", "Nathan",
            "Nicholas", "Noah", "Owen", "Raphael", "Ryan", "Samuel", "Sean", "Tarak", "Tom", "Tyler", "Will", "Zach",
            "张伟", "王伟", "李伟", "刘伟", "李强", "王磊", "李军 ", "王勇",  "张勇", "李杰", "张磊", "王强", "王军", "张杰", "张涛",
            "王涛", "李明", "王超", "李勇", "刘杰", "はると", "りく", "はる", "ひなた", "かいと", "あさひ", "そら",
            "れお", "ゆうと", "とうま", "いつき", "민준", "지훈", "현우", "준서", "우진", "건우", "예준", "현준",
            "도현", "동현", "Baller", "Bird", "Blade", "Boomer", "Boss", "Buster", "Buzz", "Crusher", "Doc", "Frog",
            "Frosty", "Ghost", "Ice", "Outlaw", "Pants", "Phantom", "Playa", "Red", "Rob", "Rubble", "Spike",
            "Subzero", "Viper", "Wiz","Abigail", "Addison", "Allison", "Alyssa", "Amelia", "Anna", "Arianna",
            "Ashley", "Aubrey", "Ava", "Avery", "Bella", "Brianna", "Brooklyn", "Charlotte", "Chloe", "Liz", "Ella", 
            "Eva", "Emily", "Emma", "Evelyn", "Gabriella", "Grace", "Hailey", "Hannah", "Isabella", "Jasmine", "Jordan", 
            "Julia", "Juliet", "Kaitlyn", "Kath", "Kayla", "Kaylee", "Kylie", "Lauren", "Layla", "Leah", "Lillian", 
            "Lily", "Mackenzie", "Madeline", "Madison", "Maya", "Megan", "Mia", "Morgan", "Natalie", "Olivia", "Rachel", 
            "Riley", "Samantha", "Sara", "Sarah", "Savannah", "Sofia", "Sydney", "Taylor", "Victoria", "Zoe",
            "王芳", "王秀英", "李秀英", "李娜", "张秀英", "张敏", "李静", "张丽", "王静", "王丽", "张静", "李敏", 
            "王敏", "刘洋", "李娟", "张艳", "李艳", "王娟", "王秀兰", "王秀兰", "はな", "ひまり", "あかり",
            "いちか", "さら", "ゆい", "あおい", "にこ", "ひなた", "かんな", "さな", "서연", "민서", "지민", "서현",
            "서윤", "예은", "하은", "지우", "수빈", "윤서", "Blaze", "Blueberry", "Bonbon", "Butterfly", "Claws", 
            "Crystal", "Daisy", "Firefly", "Kat", "Lucky", "Luna", "Missy", "Moonstone", "Peach", "Queen", "Radar", 
            "Sam", "Shadow", "Snowflake", "Sphinx", "Sugar", "Trinity", "Twister", "Venus"
        };

        /// <summary>
        /// Position of the next name to return; it stays within the array bounds after every call.
        /// </summary>
        private int m_currentIndex = 0;
    }
}
