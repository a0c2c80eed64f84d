using System;
using System.IO;

using Atomic.Interfaces.Phonopy;
using Atomic.Interfaces.Yphon;
using Atomic.Libraries;
using Atomic.Libraries.Mathematics;
using Atomic.Phonons;
using Atomic.Structures;
using Atomic.Thermodynamics;

namespace Atomic.Vasp.LinearResponse
{
  /// <summary>
  /// Represents a Vasp phonon calculation performed with the
  /// linear response method.
  /// </summary>
  [Serializable]
  public class VaspPhonons
  {
    VaspLinearResponseResult result;
    PhononStateDensity stateDensity;
    PhononDispersion dispersion;
    [NonSerialized] ThermalProperties thermalPropertiesPerPrimitiveCell;

    internal VaspPhonons(VaspLinearResponseResult result, DirectoryInfo directory)
    {
      this.result = result;

      Superfij = YphonSuperfij.Generate(directory);
    }

    /// <summary>
    /// Creates a state density using the interface to Phonopy.
    /// </summary>
    /// <returns>
    /// A <see cref="PhononStateDensity"/> instance.
    /// </returns>
    public PhononStateDensity CreateStateDensity()
    {
      return PhonopyPhonon.CreateStateDensity(result);
    }

    /// <summary>
    /// Creates a dispersion relation with the recommended set of high-symmetry points:
    /// <list type="bullet">
    /// <item>Face-centered cubic – Gamma, X, W, K, Gamma, L.</item>
    /// </list>
    /// Returns null for other lattices.
    /// </summary>
    /// <returns>
    /// A <see cref="PhononDispersion"/> instance.
    /// </returns>
    public PhononDispersion CreateDispersion()
    {
      if (result.FinalStructure.PrimitiveStructure.Lattice is FaceCenteredCubicLattice)
      {
        return CreateFaceCenteredCubicDispersion();
      }

      return null;
    }

    /// <summary>
    /// Creates a dispersion relation with the specified high-symmetry points.
    /// </summary>
    /// <param name="points">
    /// The high-symmetry points.
    /// </param>
    /// <returns>
    /// A <see cref="PhononDispersion"/> instance.
    /// </returns>
    public PhononDispersion CreateDispersion(SpaceVector[] points)
    {
      return PhonopyPhonon.CreateDispersion(result, points);
    }

    /// <summary>
    /// Creates a dispersion relation with the recommended high-symmetry points for
    /// a face-centered cubic lattice: Gamma, X, W, K, Gamma, L.
    /// </summary>
    /// <returns>
    /// A <see cref="PhononDispersion"/> instance.
    /// </returns>
    public PhononDispersion CreateFaceCenteredCubicDispersion()
    {
      return CreateDispersion
      (
        new SpaceVector[]
        { 
          BodyCenteredCubicLattice.SymmetryPoints.Gamma,
          BodyCenteredCubicLattice.SymmetryPoints.X,
          BodyCenteredCubicLattice.SymmetryPoints.W,
          BodyCenteredCubicLattice.SymmetryPoints.Xp,
          BodyCenteredCubicLattice.SymmetryPoints.Gamma,
          BodyCenteredCubicLattice.SymmetryPoints.L,
        }
      );
    }

    /// <summary>
    /// Gets the state density.
    /// </summary>
    public PhononStateDensity StateDensity
    {
      get
      {
        if (stateDensity == null)
        {
          stateDensity = CreateStateDensity();
        }

        return stateDensity;
      }
    }

    /// <summary>
    /// Gets the dispersion relation.
    /// </summary>
    public PhononDispersion Dispersion
    {
      get
      {
        if (dispersion == null)
        {
          dispersion = CreateDispersion();
        }

        return dispersion;
      }
    }

    /// <summary>
    /// Gets the thermal properties at constant volume described by the model per
    /// primitive cell.
    /// </summary>
    public ThermalProperties ThermalPropertiesPerPrimitiveCell
    {
      get
      {
        if (thermalPropertiesPerPrimitiveCell == null)
        {
          thermalPropertiesPerPrimitiveCell = HarmonicModel.Generate(StateDensity, result.FinalStructure.PrimitiveStructure.Sites.Count);
        }

        return thermalPropertiesPerPrimitiveCell;
      }
    }

    /// <summary>
    /// Gets the <see cref="YphonSuperfij"/> instance.
    /// </summary>
    public YphonSuperfij Superfij { get; private set; }
  }
}
