/*
 * Renders a method call as text: the method name, then each argument's generated code in order,
 * separated by commas with no spaces, all inside parentheses.
 */
#region Using Directives

using System.Collections.Generic;
using System.Text;

#endregion

namespace Atomic.Libraries.Mathematics.Functions.Compilation
{
	public class MethodCallExpression : Expression
	{
		private string methodName;
		private List<ReferenceExpression> argumentExpressions;

		public MethodCallExpression(string methodName, params ReferenceExpression[] argumentExpressions)
		{
			this.methodName = methodName;
			// The params array is copied into a new list, so later changes to the caller's array
			// do not change the arguments.
			this.argumentExpressions = new List<ReferenceExpression>(argumentExpressions);
		}

		public override string GenerateCode(CodeGenerator generator)
		{
			StringBuilder argListBuilder = new StringBuilder();
			argListBuilder.Append(methodName);
			argListBuilder.Append("(");
			// With no arguments the result is the name and empty parentheses, such as f();
			// arguments rendering as x and y give f(x,y).
			for (int i = 0; i < argumentExpressions.Count; i++)
			{
				if (i > 0)
				{
					argListBuilder.Append(",");
				}
				argListBuilder.Append(argumentExpressions[i].GenerateCode(generator));
			}
			argListBuilder.Append(")");
			return argListBuilder.ToString();
		}
	}
}
