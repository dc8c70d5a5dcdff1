/*
 * Maps an exam level to a short lowercase key, the same prefix that GetExitScoreTrait writes
 * before ".score".
 */
using System;

namespace LORVAVEX.Core.Models
{
    public static class ExamLevelExtensions
    {
        public static string GetKey(this Exam.ExamLevel obj)
        {
            switch (obj)
            {
                case Exam.ExamLevel.Obut:
                    {
                        return "obut";
                    }

                case Exam.ExamLevel.Sp:
                    {
                        return "sp";
                    }

                case Exam.ExamLevel.Gim:
                    {
                        return "gim";
                    }

                case Exam.ExamLevel.Mat:
                    {
                        return "mat";
                    }

                // Undefined lands here and throws, as does any cast value outside the listed
                // members.
                default:
                    {
                        throw new ArgumentOutOfRangeException("obj");
                    }
            }
        }
    }
}
