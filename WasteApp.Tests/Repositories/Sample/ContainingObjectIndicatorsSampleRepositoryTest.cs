/*
 * Tests for the sample containing-object indicators repository, each building a fresh repository
 * and checking counts or lookups against its built-in sample data. The list tests expect exactly
 * one sample entry. The lookup tests show that only an exact id match is found, and that any other
 * id gives null.
 */
using Microsoft.VisualStudio.TestTools.UnitTesting;
using System;
using System.Linq;
using WasteXApp.Models;
using WasteXApp.Repositories;
using WasteXApp.Repositories.Sample;

namespace WasteApp.Repositories.Sample {
	[TestClass]
	public class ContainingObjectIndicatorsSampleRepositoryTest {

		[TestMethod]
		public void TestGetContainingObjectIndicatorsList() {
			var containingObjectIndicatorsRepository = new ContainingObjectIndicatorsSampleRepository();
			var containingObjectIndicatorsList = containingObjectIndicatorsRepository.GetContainingObjectIndicatorsList();

			Assert.IsNotNull(containingObjectIndicatorsList);
			// Pins the sample set to one entry, so adding sample data breaks this assertion.
			Assert.IsTrue(containingObjectIndicatorsList.Count() == 1);
		}

		[TestMethod]
		public void TestGetContainingObjectIndicators() {
			var containingObjectIndicatorsRepository 
				= new ContainingObjectIndicatorsSampleRepository();
			var containingObjectIndicators 
				= containingObjectIndicatorsRepository.GetContainingObjectIndicators("09882");

			Assert.IsNotNull(containingObjectIndicators);
			Assert.IsTrue(!string.IsNullOrEmpty(containingObjectIndicators.ContainingObjectId));
		}

		[TestMethod]
		public void TestGetContainingObjectIndicators_NonExistingContainingObjectId() {
			var containingObjectIndicatorsRepository 
				= new ContainingObjectIndicatorsSampleRepository();
			var containingObjectIndicators 
				= containingObjectIndicatorsRepository.GetContainingObjectIndicators("09882ss");

			// "09882ss" differs from the sample id "09882", so the exact Equals match finds
			// nothing and FirstOrDefault yields null.
			Assert.IsTrue(containingObjectIndicators == null);
		}

		[TestMethod]
		public void TestGetContainingObjectIndicatorsListByNonPublished() {
			var containingObjectIndicatorsRepository 
				= new ContainingObjectIndicatorsSampleRepository();
			var containingObjectIndicatorsListByNonPublished 
				= containingObjectIndicatorsRepository.GetContainingObjectIndicatorsListByNonPublished();

			Assert.IsNotNull(containingObjectIndicatorsListByNonPublished);
			// This method is not overridden in the sample repository, so this checks the inherited
			// behaviour over the sample data.
			Assert.IsTrue(containingObjectIndicatorsListByNonPublished.Count() == 1);
		}
	}
}
