/*
 * Tests for the sample containing-object repository that filter its sample data by acceptor, by
 * building and by id. Each test passes false for isSimulation, which the sample overrides do not
 * read. Each query expects exactly one match or a BOX-typed object.
 */
using Microsoft.VisualStudio.TestTools.UnitTesting;
using System;
using System.Collections.Generic;
using System.Linq;
using WasteXApp.Models;
using WasteXApp.Repositories;
using WasteXApp.Repositories.Sample;

namespace WasteApp.Repositories.Sample {
	[TestClass]
	public class ContainingObjectSampleRepositoryTest {
		[TestMethod]
		public void TestGetContainingObjectListByAcceptors() {
			// The variable has the base type, so these calls run the sample overrides through
			// virtual dispatch.
			ContainingObjectRepository containingObjectRepository = new ContainingObjectSampleRepository();
			// Only objects whose AcceptorId equals "01815" pass the filter, and exactly one is
			// expected.
			var ListByAcceptors = containingObjectRepository.GetContainingObjectListByAcceptors(
								new List<Acceptor>() {
									new Acceptor(){Id="01815"}
								}, false);

			Assert.IsNotNull(ListByAcceptors);
			Assert.IsTrue(ListByAcceptors.Count() == 1);
		}

		[TestMethod]
		public void TestGetContainingObjectListByBuilding() {
			ContainingObjectRepository containingObjectRepository = new ContainingObjectSampleRepository();
			var ListByBuilding = containingObjectRepository.GetContainingObjectListByBuilding(new Building() { Id = "76648" }, false);

			Assert.IsNotNull(ListByBuilding);
			Assert.IsTrue(ListByBuilding.Count() == 1);
		}

		[TestMethod]
		public void TestGetContainingObject() {
			ContainingObjectRepository containingObjectRepository = new ContainingObjectSampleRepository();
			var containingObject = containingObjectRepository.GetContainingObject("09882", false);

			Assert.IsNotNull(containingObject);
			// Checks the type as well as the presence of the object found for "09882".
			Assert.IsTrue(containingObject.ContainingObjectType == ContainingObject.BOX);
		}
	}
}
