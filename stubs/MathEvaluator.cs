// Stand-in for LoreSoft.MathExpressions' MathEvaluator, which no package registry serves.
// A small working replacement with only the members GVars calls: Variables and Evaluate.
// It reads numbers, variables, + - * / % ^, unary minus, brackets and System.Math's
// one-argument functions by name (sin, cos, sqrt, abs...); names ignore case.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;

namespace LoreSoft.MathExpressions
{
    public class MathEvaluator
    {
        private Dictionary<string, double> m_variables = new Dictionary<string, double>(StringComparer.OrdinalIgnoreCase);
        private string m_text;
        private int m_pos;

        public Dictionary<string, double> Variables
        {
            get { return m_variables; }
        }

        /// <summary>
        /// Evaluates the expression; an unknown name or a syntax error throws.
        /// </summary>
        public double Evaluate(string expression)
        {
            m_text = expression;
            m_pos = 0;
            double value = ReadSum();
            SkipSpaces();
            if (m_pos < m_text.Length)
            {
                throw new FormatException("Unexpected '" + m_text[m_pos] + "' in: " + expression);
            }
            return value;
        }

        private double ReadSum()
        {
            double value = ReadProduct();
            while (true)
            {
                if (Accept('+')) value += ReadProduct();
                else if (Accept('-')) value -= ReadProduct();
                else return value;
            }
        }

        private double ReadProduct()
        {
            double value = ReadUnary();
            while (true)
            {
                if (Accept('*')) value *= ReadUnary();
                else if (Accept('/')) value /= ReadUnary();
                else if (Accept('%')) value %= ReadUnary();
                else return value;
            }
        }

        private double ReadUnary()
        {
            if (Accept('-')) return -ReadUnary();
            if (Accept('+')) return ReadUnary();
            double value = ReadPrimary();
            // ^ binds tighter than unary minus and groups to the right: -2^2 is -4, 2^3^2 is 512.
            if (Accept('^')) value = Math.Pow(value, ReadUnary());
            return value;
        }

        private double ReadPrimary()
        {
            if (Accept('('))
            {
                double value = ReadSum();
                Expect(')');
                return value;
            }
            SkipSpaces();
            int start = m_pos;
            if (m_pos < m_text.Length && (char.IsDigit(m_text[m_pos]) || m_text[m_pos] == '.'))
            {
                while (m_pos < m_text.Length && (char.IsDigit(m_text[m_pos]) || m_text[m_pos] == '.')) m_pos++;
                if (m_pos < m_text.Length && char.ToLowerInvariant(m_text[m_pos]) == 'e')
                {
                    m_pos++;
                    if (m_pos < m_text.Length && (m_text[m_pos] == '-' || m_text[m_pos] == '+')) m_pos++;
                    while (m_pos < m_text.Length && char.IsDigit(m_text[m_pos])) m_pos++;
                }
                return double.Parse(m_text.Substring(start, m_pos - start), NumberStyles.Float, CultureInfo.InvariantCulture);
            }
            while (m_pos < m_text.Length && (char.IsLetterOrDigit(m_text[m_pos]) || m_text[m_pos] == '_')) m_pos++;
            string name = m_text.Substring(start, m_pos - start);
            if (name.Length == 0)
            {
                throw new FormatException("Value expected at position " + m_pos + " in: " + m_text);
            }
            if (Accept('('))
            {
                MethodInfo function = typeof(Math).GetMethod(name, BindingFlags.Public | BindingFlags.Static | BindingFlags.IgnoreCase,
                    null, new Type[] { typeof(double) }, null);
                if (function == null || function.ReturnType != typeof(double))
                {
                    throw new FormatException("Unknown function: " + name);
                }
                double argument = ReadSum();
                Expect(')');
                return (double)function.Invoke(null, new object[] { argument });
            }
            double variable;
            if (!m_variables.TryGetValue(name, out variable))
            {
                throw new FormatException("Unknown variable: " + name);
            }
            return variable;
        }

        private void SkipSpaces()
        {
            while (m_pos < m_text.Length && char.IsWhiteSpace(m_text[m_pos])) m_pos++;
        }

        private bool Accept(char c)
        {
            SkipSpaces();
            if (m_pos < m_text.Length && m_text[m_pos] == c)
            {
                m_pos++;
                return true;
            }
            return false;
        }

        private void Expect(char c)
        {
            if (!Accept(c))
            {
                throw new FormatException("'" + c + "' expected at position " + m_pos + " in: " + m_text);
            }
        }
    }
}
