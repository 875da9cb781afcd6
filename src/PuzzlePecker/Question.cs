using System.Text.RegularExpressions;
using WelmeTor;

namespace PuzzlePecker {
    /// <summary>
    /// The question of a puzzle; its choices stand between "%\\y" and "%\\z", each after "%\\i",
    /// and the answer names the right one by its letter ("a." the first).
    /// </summary>
    public class Question {
        public Question(WelrelorPuzzleBase puba) {
            var parts = puba.Frage.Split("%\\\\y", 2);
            Text = Clean(parts[0]);
            Answer = puba.Antwort;
            if (parts.Length > 1) {
                Choices = parts[1].Split("%\\\\z")[0].Split("%\\\\i").Select(Clean).Where(c => c != "").ToLi();
                int i = Answer.Length > 0 ? char.ToLowerInvariant(Answer[0]) - 'a' : -1;
                CorrectQuestion = i >= 0 && i < Choices.Count ? Choices[i] : null;
            }
        }/// ctor

        private static string Clean(string s) => Regex.Replace(s, @"\s+", " ").Trim('%', ' ');

        public string Text { get; }
        public Li<string> Choices { get; }
        public string Answer { get; }
        public string CorrectQuestion { get; }
    }/// class Question
}/// namespace PuzzlePecker
