/*
 * Holds four integer scores, for tourism, industry, education and agriculture, and does arithmetic
 * on them one component at a time. The static presets build a new instance on every access, so
 * changing one never changes another. The operators also return new instances and never change
 * their inputs.
 */
using System;
using System.Collections.Generic;

namespace Classes
{
    [Serializable]
    public class QuestScores
    {
        public int tourism;
        public int industry;
        public int education;
        public int agriculture;
        /// <summary>
        /// A property rather than a shared field, so callers can change the result freely.
        /// </summary>
        public static QuestScores Zero => new QuestScores(0,0,0,0);
        public static QuestScores One => new QuestScores(1,1,1,1);
        public static QuestScores Tourism => new QuestScores(1,0,0,0);
        public static QuestScores Industry => new QuestScores(0,1,0,0);
        public static QuestScores Education => new QuestScores(0,0,1,0);
        public static QuestScores Agriculture => new QuestScores(0,0,0,1);

        /// <summary>
        /// Example: (1, 2, 0, 3) has a Total of 6.
        /// </summary>
        public int Total => tourism + industry + education + agriculture;

        public QuestScores(int tourism=0, int industry=0, int education=0, int agriculture=0)
        {
            this.tourism = tourism;
            this.industry = industry;
            this.education = education;
            this.agriculture = agriculture;
        }
        /// <summary>
        /// Scales every component. Example: (1, 2, 0, 3) * 2 = (2, 4, 0, 6). Overflow wraps
        /// silently, as unchecked int arithmetic does.
        /// </summary>
        public static QuestScores operator *(QuestScores score, int value) => new QuestScores(){tourism = score.tourism*value, industry = score.industry*value, education = score.education*value, agriculture = score.agriculture*value};
        /// <summary>
        /// Component-wise product. Multiplying by a preset such as Industry keeps one component and
        /// zeroes the rest: (3, 4, 5, 6) * Industry = (0, 4, 0, 0).
        /// </summary>
        public static QuestScores operator *(QuestScores score, QuestScores score2) => new QuestScores(){tourism = score.tourism*score2.tourism, industry = score.industry*score2.industry, education = score.education*score2.education, agriculture = score.agriculture*score2.agriculture};
        /// <summary>
        /// Adds the same number to all four components, so Zero + 1 equals One.
        /// </summary>
        public static QuestScores operator +(QuestScores score, int value) => new QuestScores(){tourism = score.tourism+value, industry = score.industry+value, education = score.education+value, agriculture = score.agriculture+value};
        public static QuestScores operator +(QuestScores score, QuestScores score2) => new QuestScores(){tourism = score.tourism+score2.tourism, industry = score.industry+score2.industry, education = score.education+score2.education, agriculture = score.agriculture+score2.agriculture};
        /// <summary>
        /// Results can go negative: Zero - 1 gives -1 in every component.
        /// </summary>
        public static QuestScores operator -(QuestScores score, int value) => new QuestScores(){tourism = score.tourism-value, industry = score.industry-value, education = score.education-value, agriculture = score.agriculture-value};
        public static QuestScores operator -(QuestScores score, QuestScores score2) => new QuestScores(){tourism = score.tourism-score2.tourism, industry = score.industry-score2.industry, education = score.education-score2.education, agriculture = score.agriculture-score2.agriculture};
        /// <summary>
        /// The list order is tourism, industry, education, agriculture.
        /// </summary>
        public List<int> GetAsList() => new List<int>{tourism,industry,education,agriculture};

        /// <summary>
        /// Prints only tourism, industry and education.
        /// </summary>
        public override string ToString() => $"T: {tourism} I: {industry} E: {education}";
    }
}
