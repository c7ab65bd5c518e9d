/*
 * Bundles the settings of one database helper call: the connection, its connection string and
 * database type, whether a transaction has begun, the command kind and text, and whether it is
 * selecting. The constructor sets every field once, and each is exposed only through a getter, so
 * a state cannot change after it is built.
 */
using System;
using System.Data.Common;

namespace Galbenia.Web.Script {

	//
	// thread safe
	//

	internal sealed class DbHelperState {
		private DbConnection connection;
		private String connectionString;
		private DbType dbType;
		private bool hasBegunTransaction;
		private DbHelperCommandKind commandKind;
		private String commandText;
		private bool isSelecting;

		/// <summary>
		/// Takes each value as given; no argument is checked for null.
		/// </summary>
		internal DbHelperState(DbConnection connection, String connectionString, DbType dbType, bool hasBegunTransaction, DbHelperCommandKind commandKind, String commandText, bool isSelecting) {
			this.connection = connection;
			this.connectionString = connectionString;
			this.dbType = dbType;
			this.hasBegunTransaction = hasBegunTransaction;
			this.commandKind = commandKind;
			this.commandText = commandText;
			this.isSelecting = isSelecting;
		}

		public DbConnection Connection {
			get { return connection; }
		}

		public String ConnectionString {
			get { return connectionString; }
		}

		public DbType DbType {
			get { return dbType; }
		}

		public bool HasBegunTransaction {
			get { return hasBegunTransaction; }
		}

		public DbHelperCommandKind CommandKind {
			get { return commandKind; }
		}

		public String CommandText {
			get { return commandText; }
		}

		public bool IsSelecting {
			get { return isSelecting; }
		}
	}
}
