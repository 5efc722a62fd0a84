/*
 * Exception types for table-processing failures that keep the SQL statement text alongside the
 * message and any inner exception. A base class stores the SQL in a public field. Four subclasses,
 * for insert, update, select and binary-operation failures, pass every constructor on to that base
 * class. Because of this, catching the base type gives access to the statement from any of them.
 */
using System;

namespace Selbenix.Data.TableProcessor {
	public class TableProcessorException : ApplicationException {
		/// <summary>
		/// Every constructor of this class sets this field, so it holds the statement text given to
		/// the exception, or an empty string when the parameterless constructor is used.
		/// </summary>
		public string SQLStatement;

		public TableProcessorException(string Message, string SQL) : base(Message) {
			SQLStatement = SQL;
		}

		public TableProcessorException(string Message, System.Exception InnerException, string SQL) : base(Message, InnerException) {
			SQLStatement = SQL;
		}
		
		/// <summary>
		/// A single string is stored as the SQL, not as the message, so Message keeps the
		/// framework's default text.
		/// </summary>
		public TableProcessorException(string SQL) : base() {
			SQLStatement = SQL;
		}

		public override string Message {
			get { return base.Message; }
		}

		public TableProcessorException() : base() {
			SQLStatement = "";
		}

		/// <summary>
		/// Joins the message and the inner exception's full text with a dot. For example, "Insert
		/// failed" with an inner error gives "Insert failed.System.Exception: ...". Without an
		/// inner exception, only the message is returned.
		/// </summary>
		public string ToString() {
			if (InnerException != null) {
				return Message + "." + InnerException.ToString();
			}
			else {
				return Message;
			}
		}
	}

	public class TPInsertFailedException : TableProcessorException {
		public TPInsertFailedException(string Message, string SQL) : base(Message, SQL) {
		}

		public TPInsertFailedException(string Message, Exception InnerException, string SQL) : base(Message, InnerException, SQL) {
		}
		
		/// <summary>
		/// As in the base class, this one-argument form records the SQL and leaves the message at
		/// its default.
		/// </summary>
		public TPInsertFailedException(string SQL) : base(SQL) {
		}

		public string ToString() {
			if (InnerException == null) return Message;
			return Message + "." + InnerException.ToString();
		}
	}

	public class TPUpdateFailedException : TableProcessorException {
		public TPUpdateFailedException(string Message, string SQL) : base(Message, SQL) {
		}

		public TPUpdateFailedException(string Message, Exception InnerException, string SQL) : base(Message, InnerException, SQL) {
		}
		
		public TPUpdateFailedException(string SQL) : base(SQL) {
		}

		public override string Message {
			get { return base.Message; }
		}

		public string ToString() {
			if (InnerException == null) return Message;
			return Message + "." + InnerException.ToString();
		}
	}

	public class TPSelectFailedException : TableProcessorException {
		public TPSelectFailedException(string Message, string SQL) : base(Message, SQL) {
		}

		public TPSelectFailedException(string Message, Exception InnerException, string SQL) : base(Message, InnerException, SQL) {
		}
		
		public TPSelectFailedException(string SQL) : base(SQL) {
		}

		public override string Message {
			get { return base.Message; }
		}

		public string ToString() {
			if (InnerException == null) return Message;
			return Message + "." + InnerException.ToString();
		}
	}

	public class TPBinaryOpFailedException : TableProcessorException {
		public TPBinaryOpFailedException(string Message, string SQL) : base(Message, SQL) {
		}

		public TPBinaryOpFailedException(string Message, Exception InnerException, string SQL) : base(Message, InnerException, SQL) {
		}
		
		public TPBinaryOpFailedException(string SQL) : base(SQL) {
		}

		public override string Message {
			get { return base.Message; }
		}

		/// <summary>
		/// Uses the same message-plus-inner-text format as the base class and the other subclasses.
		/// </summary>
		public string ToString() {
			if (InnerException == null) return Message;
			return Message + "." + InnerException.ToString();
		}
	}

}
