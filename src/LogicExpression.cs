using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace DRAVEVIO.Robotics.AW.PowerSources.Arcitec
{
    #region LogicExpression
    /// <summary>
    /// Help class to calculate a boolean expression that can contain arbituarily number of variables and normal operands AND and OR.
    /// </summary>
    public class LogicExpression
    {
        #region Regular Expression Variables
        //Regular expression string used to match variable names in a logic expression.
        //Variables need to be enclosed in curley brackets and only contain letters, numbers and underscore.
        private static string SymbolMatchPattern = @"\u007b[a-z_0-9]{1,}\u007d";

        //Regular expression string used to match AND and OR operands when they occur within a book-ended by curley brackets or parenthesis, 
        //while allowing a varying number of spaces before and after the operand. Example:  ) AND  {
        private static string OperatorMatchPattern = @"(\u007d|\))[ ]{0,}OR[ ]{0,}(\(|\u007b)|(\u007d|\))[ ]{0,}AND[ ]{0,}(\(|\u007b)";

        private static string PrecedenceLeftMatchPattern = @"\(";

        private static string PrecedenceRightMatchPattern = @"\)";

        //Regular expression objects
        private static Regex _SymbolMatchRegex = new Regex(SymbolMatchPattern, RegexOptions.IgnoreCase | RegexOptions.Compiled);
        private static Regex _OperatorMatchRegex = new Regex(OperatorMatchPattern, RegexOptions.IgnoreCase | RegexOptions.Compiled);
        private static Regex _PrecedenceLeftMatchRegex = new Regex(PrecedenceLeftMatchPattern, RegexOptions.IgnoreCase | RegexOptions.Compiled);
        private static Regex _PrecedenceRightMatchRegex = new Regex(PrecedenceRightMatchPattern, RegexOptions.IgnoreCase | RegexOptions.Compiled);
        #endregion

        #region Member Variables
        //The logic expression, parsed by a series of Evaluate calls.
        private string _expression;
        private object _logicData;
        //Determines how the logic expression will be interpreted either from left or from right.
        private bool _leftToRight = true;
        #endregion
        
        #region Constructors
        public LogicExpression()
        {
        }
        /// <summary>
        /// Constructor, sets the expression with out create a new object instance.
        /// </summary>
        /// <param name="expression"></param>
        public LogicExpression(string expression)
        {
            this.Expression = expression;
        }
        #endregion

        #region Exposed Properties
        /// <summary>
        /// Used to set/get the logic expression, parsing it into an easy to calculte structure with minimal exception checking.
        /// </summary>
        public string Expression
        {
            get
            {
                return _expression;
            }
            set
            {
                _expression = value;
                _logicData = Evaluate(_expression);
            }
        }
        /// <summary>
        /// Returns the available symbols that exist in the expression.
        /// </summary>
        public List<string> Symbols
        {
            get
            {
                MatchCollection symbolMatches = _SymbolMatchRegex.Matches(_expression);
                List<string> symbols = new List<string>(symbolMatches.Count);
                foreach (Match m in symbolMatches)
                {
                    symbols.Add(TrimSymbolTag(m.Value));
                }
                return symbols;
            }
        }
        /// <summary>
        /// When true indicates that evaluation of the expression will begin on the left hand side.
        /// Thus operands will be correctly prioritized based on the input string.
        /// When false the opposite is true.
        /// </summary>
        public bool LeftToRight
        {
            get
            {
                return _leftToRight;
            }
            set
            {
                _leftToRight = value;
            }
        }
        #endregion

        #region Exposed Methods
        /// <summary>
        /// Calculates the current logic expression.
        /// </summary>
        /// <param name="symbolValues">A collection of symbols and their associated values</param>
        /// <returns>True or false depending on how the logic expression evaluates with the given input symbols</returns>
        public bool Calc(Dictionary<string, bool> symbolValues)
        {
            try
            {
                return Calc(symbolValues, _logicData);
            }
            catch (Exception e)
            {
                Diagnostics.Debug.WriteLine(e, this, "Calc");
                throw e;
            }
        }
        #endregion

        #region Private methods
        private object Evaluate(string expression)
        {
            try
            {
                MatchCollection m = _SymbolMatchRegex.Matches(expression);
                MatchCollection operatorMatches = _OperatorMatchRegex.Matches(expression);

                if (m.Count == 1)
                {
                    return TrimSymbolTag(m[0].Value);
                }

                Match theMatch = null;
                int rightMostPrecedenceLevel = 0;
                bool firstRun = true;
                foreach (Match operandMatch in operatorMatches)
                {
                    int leftParenMatches = _PrecedenceLeftMatchRegex.Matches(expression.Substring(0, operandMatch.Index)).Count;
                    // The match may start with the closing parenthesis of the group on its left.
                    int rightParenMatches = _PrecedenceRightMatchRegex.Matches(expression.Substring(0, operandMatch.Index + 1)).Count;
                    int precedenceLevel = leftParenMatches - rightParenMatches;
                    
                    if (firstRun || (_leftToRight && precedenceLevel <= rightMostPrecedenceLevel)
                                    || (_leftToRight == false && precedenceLevel < rightMostPrecedenceLevel ))
                    {
                        firstRun = false;
                        rightMostPrecedenceLevel = precedenceLevel;
                        theMatch = operandMatch;
                    }
                }//for each

                string leftExpression = expression.Substring(0, theMatch.Index+1);
                string rightExpression = expression.Substring((theMatch.Index-1) + theMatch.Value.Length);

                return new LogicData(GetLogicDataOp(theMatch.Value), this.Evaluate(leftExpression), this.Evaluate(rightExpression));
            }
            catch (Exception e)
            {
                Diagnostics.Debug.WriteLine(e, this, "Evaluate");
                throw e;
            }
        }
        private bool Calc(Dictionary<string, bool> symbolValues, object logicDataObject)
        {
            try
            {
                LogicData logicData = logicDataObject as LogicData;
                if (logicData == null)
                {
                    string symbolStr = logicDataObject as string;
                    if (symbolStr == null)
                    {
                        throw new ArgumentException("Unknown type: " + logicDataObject, "logicDataObject");
                    }
                    else
                    {
                        bool symbol;
                        if (!symbolValues.TryGetValue(symbolStr, out symbol))
                        {
                            throw new ApplicationException("Symbol " + symbolStr + " does not have a matching value");
                        }

                        return symbol;
                    }
                }

                bool logicDataSymbol1 = Calc(symbolValues, logicData.Symbol1);
                bool logicDataSymbol2 = Calc(symbolValues, logicData.Symbol2);

                switch (logicData.Op)
                {
                    case LogicDataOp.And:
                        return logicDataSymbol1 ? logicDataSymbol2 : false;
                    case LogicDataOp.Or:
                        return logicDataSymbol1 ? true : logicDataSymbol2;
                    default:
                        throw new ApplicationException("Unknown operand");
                }
            }
            catch (Exception e)
            {
                Diagnostics.Debug.WriteLine(e, this, "Calc");
                throw e;
            }
        }
        private string TrimSymbolTag(string symbolTag)
        {
            try
            {
                return symbolTag.Trim(new char[] { '{', '}', '(', ')', ' ' });
            }
            catch (Exception e)
            {
                Diagnostics.Debug.WriteLine(e, this, "TrimSymbolTag");
                throw e;
            }
        }
        private LogicDataOp GetLogicDataOp(string op)
        {
            try
            {
                string operand = op.Trim(new char[] { '{', '}', '(', ')', ' ' }).ToUpper();
                switch (operand)
                {
                    case "OR":
                        return LogicDataOp.Or;
                    case "AND":
                        return LogicDataOp.And;
                    default:
                        throw new ApplicationException("Illegal operand: " + operand);
                }
            }
            catch (Exception e)
            {
                Diagnostics.Debug.WriteLine(e, this, "GetLogicDataOp");
                throw e;
            }
        }
        #endregion
    }
    #endregion
    #region LogicData
    class LogicData
    {
        public LogicDataOp Op;
        public object Symbol1;
        public object Symbol2;
        public LogicData(LogicDataOp op, object symbol1, object symbol2)
        {
            Op = op;
            Symbol1 = symbol1;
            Symbol2 = symbol2;
        }
    }
    #endregion
}
