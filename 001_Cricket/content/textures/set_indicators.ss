<spritesheet name="indicators">
	<sprite name="indicators">
		<texture name=".\textures\indicators.png">
			<transparent>255,0,255</transparent>
		</texture>
		<animation name="Normal"><frame><x>0</x><y>0</y><w>32</w><h>32</h></frame></animation>
		<animation name="normal"><frame><x>0</x><y>0</y><w>32</w><h>32</h></frame></animation>
		<animation name="SeamLeg"><frame><x>0</x><y>0</y><w>32</w><h>32</h></frame></animation>
		<animation name="seamleg"><frame><x>0</x><y>0</y><w>32</w><h>32</h></frame></animation>
		<animation name="SeamOff"><frame><x>0</x><y>0</y><w>32</w><h>32</h></frame></animation>
		<animation name="seamoff"><frame><x>0</x><y>0</y><w>32</w><h>32</h></frame></animation>
		<animation name="SwingLeg"><frame><x>0</x><y>0</y><w>32</w><h>32</h></frame></animation>
		<animation name="swingleg"><frame><x>0</x><y>0</y><w>32</w><h>32</h></frame></animation>
		<animation name="SwingOff"><frame><x>0</x><y>0</y><w>32</w><h>32</h></frame></animation>
		<animation name="swingoff"><frame><x>0</x><y>0</y><w>32</w><h>32</h></frame></animation>
		<animation name="OffSpin"><frame><x>0</x><y>0</y><w>32</w><h>32</h></frame></animation>
		<animation name="offspin"><frame><x>0</x><y>0</y><w>32</w><h>32</h></frame></animation>
		<animation name="LegSpin"><frame><x>0</x><y>0</y><w>32</w><h>32</h></frame></animation>
		<animation name="legspin"><frame><x>0</x><y>0</y><w>32</w><h>32</h></frame></animation>
		<animation name="TopSpin"><frame><x>0</x><y>0</y><w>32</w><h>32</h></frame></animation>
		<animation name="topspin"><frame><x>0</x><y>0</y><w>32</w><h>32</h></frame></animation>
		<animation name="ArmBall"><frame><x>0</x><y>0</y><w>32</w><h>32</h></frame></animation>
		<animation name="armball"><frame><x>0</x><y>0</y><w>32</w><h>32</h></frame></animation>
		<animation name="Flipper"><frame><x>0</x><y>0</y><w>32</w><h>32</h></frame></animation>
		<animation name="flipper"><frame><x>0</x><y>0</y><w>32</w><h>32</h></frame></animation>
	</sprite>
</spritesheet>
